using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using WeldMonitorCommonClasses.ViewModel;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// Draws waveforms into the plots of a graph container: one plot per plot order, analog
    /// traces on the main axis and binary (0/1) traces on the right axis.
    /// </summary>
    public class DataCollectionDisplayProcessor
    {
        private static readonly Color[] defaultColors =
        {
            Colors.Lime, Colors.Yellow, Colors.Cyan, Colors.Magenta, Colors.Orange,
            Colors.DodgerBlue, Colors.Red, Colors.White
        };

        private GraphContainerViewModel gcvm;
        private int nextColor = 0;
        private readonly List<string> displayedSampleIds = new List<string>();

        public void LoadViewModel(GraphContainerViewModel graphContainerViewModel)
        {
            gcvm = graphContainerViewModel;
        }

        /// <summary>
        /// The next trace without its own colour starts again at the first default colour.
        /// </summary>
        public void ResetDefaultColors()
        {
            nextColor = 0;
        }

        public void GraphWaveformData(string plotTitle, DataVector dv, int plotOrder)
        {
            var series = new XyDataSeries<float, float>();
            series.SeriesName = string.IsNullOrEmpty(dv.Name) ? dv.ChannelName : dv.Name;
            for (int i = 0; i < dv.Data.Length; i++)
            {
                series.XValues.Add(i / dv.DataRateHz);
                series.YValues.Add(dv.Data[i]);
            }
            PlotContainerViewModel pcvm = FindOrAddPlot(plotTitle, plotOrder);
            if (!string.IsNullOrEmpty(dv.Units))
            {
                pcvm.YAxisTitle = dv.Units;
            }
            pcvm.AddSeries(series, TraceColor(dv));
        }

        /// <summary>
        /// Adds the waveform as a 0/1 trace (any value above 0 is 1) on the right axis of the plot.
        /// </summary>
        public void AddBinaryWaveformToPlot(string plotTitle, DataVector dv, int plotOrder)
        {
            var series = new XyDataSeries<float, int>();
            series.SeriesName = string.IsNullOrEmpty(dv.Name) ? dv.ChannelName : dv.Name;
            for (int i = 0; i < dv.Data.Length; i++)
            {
                series.XValues.Add(i / dv.DataRateHz);
                series.YValues.Add(dv.Data[i] > 0 ? 1 : 0);
            }
            PlotContainerViewModel pcvm = FindOrAddPlot(plotTitle, plotOrder);
            pcvm.BinaryDataLabelProvider = new BinaryDataAxisLabelProvider();
            pcvm.AddRightSeries(series, TraceColor(dv));
        }

        /// <summary>
        /// A binary waveform plot: the traces go on the binary axis of the plot for plotOrder.
        /// </summary>
        public void GraphBinaryWaveformData(string plotTitle, DataVector dv, int plotOrder)
        {
            AddBinaryWaveformToPlot(plotTitle, dv, plotOrder);
        }

        public void AddSampleToDisplayList(string sampleId)
        {
            if (!displayedSampleIds.Contains(sampleId))
            {
                displayedSampleIds.Add(sampleId);
            }
        }

        public void RemoveSampleFromDisplay(string sampleId)
        {
            displayedSampleIds.Remove(sampleId);
        }

        private PlotContainerViewModel FindOrAddPlot(string plotTitle, int plotOrder)
        {
            PlotInfo plotInfo = gcvm.Plots.FirstOrDefault(x => x.PlotOrder == plotOrder);
            if (plotInfo == null)
            {
                var pcvm = new PlotContainerViewModel();
                gcvm.AddPlot(pcvm, plotOrder);
                plotInfo = gcvm.Plots.First(x => x.PlotContainerVM == pcvm);
            }
            plotInfo.PlotContainerVM.ChartTitle = plotTitle;
            return plotInfo.PlotContainerVM;
        }

        private Color TraceColor(DataVector dv)
        {
            if (!dv.UseDefaultColor)
            {
                return dv.Color;
            }
            return defaultColors[nextColor++ % defaultColors.Length];
        }
    }
}
