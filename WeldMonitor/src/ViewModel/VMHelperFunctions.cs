/*
 * Converts sampled signal containers into SciChart XY series and line-series view models, and
 * picks a stroke colour for a new chart line. ConvertSamplesToXyDataSeries turns one container
 * into time-stamped points. MakeAListOfLineRenderableSeriesVMs applies it to every container in a
 * simultaneous set and gives each result the "LineStyle" style key.
 * GetColorThatHasntBeenUsedByRenderSeries works on its own, comparing the strokes of existing
 * series with a palette. All members are static and share no state.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using SciChart.Charting.Model.ChartSeries;

namespace WeldMonitor.ViewModel
{
    public class VMHelperFunctions
    {
        public static SciChart.Charting.Model.DataSeries.XyDataSeries<float, float>
            ConvertSamplesToXyDataSeries(WeldMonitorCommonClasses.ISamplesContainer samples)
        {
            // A zero rate would make the time step below infinite, so it is rejected before any
            // point is built.
            if (samples.SampleRateInHz == 0)
            {
                throw new System.ArgumentException("ConvertSamplesToXyDataSeries() samples.SampleRateInHz == 0.");
            }

            double fs_pps = samples.SampleRateInHz;

            // X values are seconds from the first sample, so at 1000 Hz the step is 0.001 s and
            // sample 5 sits at 0.005 s.
            double t_increment_sec = 1.0 / fs_pps;

            bool dataTypeIsUInt16 = (samples.SampleType & WeldMonitorCommonClasses.SampleDataType.UINT16) != 0;
            bool dataTypeIsDouble = (samples.SampleType & WeldMonitorCommonClasses.SampleDataType.YDOUBLE) != 0;

            int n = samples.NSamples;
            SciChart.Charting.Model.DataSeries.XyDataSeries<float, float> 
                xyDataSeries = new SciChart.Charting.Model.DataSeries.XyDataSeries<float, float>();

            // The double flag is checked first and wins if both flags are set; if neither is set,
            // the returned series is empty.
            if (dataTypeIsDouble)
            {
                for (int i1 = 0; i1 < n; i1++)
                {
                    xyDataSeries.Append(System.Convert.ToSingle(i1 * t_increment_sec),
                                        System.Convert.ToSingle(samples.SamplesDouble[i1]));
                }
            }
            else if (dataTypeIsUInt16)
            {
                // A positive Scale turns raw counts into units, so Scale 0.5, Offset 2 and raw
                // value 100 give 52. A zero or negative Scale plots the raw counts and ignores
                // Offset.
                if (samples.Scale > 0.0)
                {
                    for (int i1 = 0; i1 < n; i1++)
                    {
                        double doubleData = samples.Scale*samples.SamplesUInt16[i1] + samples.Offset;
                        xyDataSeries.Append(System.Convert.ToSingle(i1 * t_increment_sec),
                            System.Convert.ToSingle(doubleData));
                    }
                }
                else
                {
                    for (int i1 = 0; i1 < n; i1++)
                    {
                        xyDataSeries.Append(System.Convert.ToSingle(i1 * t_increment_sec),
                            System.Convert.ToSingle(samples.SamplesUInt16[i1]));
                    }
                }
            }
            return (xyDataSeries);
        }

        public static List<LineRenderableSeriesViewModel>
            MakeAListOfLineRenderableSeriesVMs(WeldMonitorCommonClasses.SimultaneousSamplesSet samplesSet)
        {
            // Output order matches ListOfSamples order, one view model per container.
            int nSets = samplesSet.ListOfSamples.Count;
            List<LineRenderableSeriesViewModel> prepopulatedSeriesList = new List<LineRenderableSeriesViewModel>();
            //Convert all the samples in the set to dataSeries
            for (int i1 = 0; i1 < nSets; i1++)
            {
                SciChart.Charting.Model.DataSeries.XyDataSeries<float, float> tempDataSeries =
                    ConvertSamplesToXyDataSeries(samplesSet.ListOfSamples[i1]);
                LineRenderableSeriesViewModel tempRenderableSeriesViewModel = new LineRenderableSeriesViewModel
                {
                    DataSeries = tempDataSeries,
                    StyleKey = "LineStyle"
                };
                prepopulatedSeriesList.Add(tempRenderableSeriesViewModel);
            }

            return (prepopulatedSeriesList);
        }

        public static Color GetColorThatHasntBeenUsedByRenderSeries(
            ObservableCollection<SciChart.Charting.Model.ChartSeries.IRenderableSeriesViewModel> existingRenderableSeries,
            List<Color> palette)
        {
            List<Color> colorsAlreadyUsed = new List<Color>();
            Color selectedColor = Colors.White;
            foreach (var tempRenderSeriesVM in existingRenderableSeries)
            {
                // Each existing series must be a LineRenderableSeriesViewModel, or the cast
                // throws. Series with no stroke are skipped, and duplicate strokes are recorded
                // once.
                Color? currentColor = ((LineRenderableSeriesViewModel) tempRenderSeriesVM).Stroke;
                if (currentColor != null && !colorsAlreadyUsed.Contains((Color) currentColor))
                {
                    colorsAlreadyUsed.Add((Color) currentColor);
                }
            }
            // Palette order sets priority, so the first unused palette colour is chosen.
            List<Color> remainingColors = palette.Except(colorsAlreadyUsed).ToList();

            if (remainingColors.Count > 0)
            {
                selectedColor = remainingColors.First();
            }
            else
            {
                // When the palette is used up, colours cycle: with palette red, green, blue and
                // green as the last distinct stroke found, index 1 plus 1 picks blue. A stroke not
                // in the palette gives index -1, so the first palette colour is chosen. With no
                // stroked series, Last throws.
                Color lastUsedColor = colorsAlreadyUsed.Last();
                int indexOfLastUsedColor = palette.LastIndexOf(lastUsedColor);
                int indexOfNextColor = (indexOfLastUsedColor + 1)%(palette.Count);
                selectedColor = palette[indexOfNextColor];
            }
            return (selectedColor);
        }
    }
}
