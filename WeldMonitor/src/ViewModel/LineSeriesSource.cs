/*
 * Attached properties let a view model push a sequence of data series and an optional colour
 * sequence onto a SciChartSurface. Changing DataSeries rebuilds the surface's renderable series as
 * fast line series, one per non-null data series, with strokes cycling through colours. Changing
 * LineColors restrokes whichever series the surface already holds. The two handlers meet only
 * through the surface, so colours can be bound before or after the data.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.RenderableSeries;

namespace WeldMonitor.ViewModel
{
    /// <summary>
    /// Defines an attached behavior to allow users of MVVM to add chart series from view model
    /// </summary>
    public class LineSeriesSource : DependencyObject
    {
        /// <summary>
        /// Gets/Sets the IEnumerable&lt;IDataSeries&gt; value that specifies the data to add to to a <see cref="SciChartSurface"/>
        /// </summary>
        public static readonly DependencyProperty DataSeriesProperty =
            DependencyProperty.RegisterAttached("DataSeries", typeof(IEnumerable<IDataSeries>), typeof(LineSeriesSource),
            new PropertyMetadata(null, OnDataSeriesDependencyPropertyChanged));

        /// <summary>
        /// WPF runs the change handler only when the stored value changes, so adding items to the
        /// same collection instance does not rebuild the chart.
        /// </summary>
        public static void SetDataSeries(UIElement element, IEnumerable<IDataSeries> value)
        {
            element.SetValue(DataSeriesProperty, value);
        }

        public static IEnumerable<IDataSeries> GetDataSeries(UIElement element)
        {
            return (IEnumerable<IDataSeries>)element.GetValue(DataSeriesProperty);
        }


        public static readonly DependencyProperty LineColorsProperty = DependencyProperty.RegisterAttached("LineColors", typeof(IEnumerable<Color>),
            typeof(LineSeriesSource), new PropertyMetadata(null, OnLineColorsDependencyPropertyChanged));

        /// <summary>
        /// This wrapper reads and writes the value on this object itself; the change handler
        /// ignores any target that is not a SciChartSurface, so setting it here restrokes no chart.
        /// </summary>
        public IEnumerable<Color> LineColors
        {
            get { return (IEnumerable<Color>)this.GetValue(LineColorsProperty); }
            set { this.SetValue(LineColorsProperty, value); }
        }

        public static void SetLineColors(UIElement element, IEnumerable<Color> value)
        {
            element.SetValue(LineColorsProperty, value);
        }

        public static IEnumerable<Color> GetLineColors(UIElement element)
        {
            return (IEnumerable<Color>)element.GetValue(LineColorsProperty);
        }

        private static void OnLineColorsDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sciChart = d as SciChartSurface;
            if (sciChart == null)
                return;
            // A null value leaves existing strokes as they are.
            if (e.NewValue == null)
            {
                return;
            }
            // Colours are copied into a list so they can be indexed. The new colours restroke
            // series already on the surface; series added later take them when DataSeries changes.
            List<Color> colors = new List<Color>((IEnumerable<Color>)e.NewValue);
            int numcol= colors.Count;
            // An empty sequence also returns early, which keeps the modulo below from dividing by
            // zero.
            if (numcol < 1)
            {
                return;
            }

            var rSeries = sciChart.RenderableSeries;
            int i = 0;
            foreach (var renderableSeries in rSeries)
            {
                renderableSeries.Stroke = colors[i];
                // The index wraps, so two colours over five series give colour indexes 0, 1, 0, 1,
                // 0.
                i = (i + 1) % numcol;
            }
        }

        private static void OnDataSeriesDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sciChart = d as SciChartSurface;
            if (sciChart == null)
                return;

            // A null sequence removes every series and adds none.
            if (e.NewValue == null)
            {
                sciChart.RenderableSeries.Clear();
            }
            else
            {
                // Suspending updates lets the clear and the new collection render together when
                // the using block ends.
                using (sciChart.SuspendUpdates())
                {
                    sciChart.RenderableSeries.Clear();
                    // New series take the bound LineColors; when none are bound they take this
                    // fixed palette. With four series the fixed palette runs red, blue, green, red.
                    IEnumerable<Color> boundColors = GetLineColors(sciChart);
                    // A null LineColors value is treated like an empty one, so the fixed palette
                    // applies.
                    IList<Color> colors = boundColors != null ? new List<Color>(boundColors) : new List<Color>();
                    if (colors.Count < 1)
                        colors = new[] { Colors.Red, Colors.Blue, Colors.Green };
                    int numcol = colors.Count;
                    int col = 0;
                    var newCollection = new List<IRenderableSeries>();
                    var rSeries = (IEnumerable<IDataSeries>) e.NewValue;
                    foreach (var dataSeries in rSeries)
                    {
                        // Null entries are skipped without using up a colour, so the next real
                        // series gets the colour the skipped entry would have had.
                        if (dataSeries == null)
                        {
                            continue;
                        }
                        var col1Series = new FastLineRenderableSeriesForMvvm
                        {
                            AntiAliasing = false,
                            Stroke = colors[col],
                            StrokeThickness = 2,
                            DataSeries = dataSeries
                        };
                        col = (col + 1) % numcol;
                        newCollection.Add(col1Series);
                    }
                    // The surface gets a new collection rather than the old one being refilled, so
                    // holders of the previous RenderableSeries collection see it left empty.
                    sciChart.RenderableSeries = new System.Collections.ObjectModel.ObservableCollection<IRenderableSeries>(newCollection);
                }
            }
        }
    }
}
