/*
 * Gives the chart in this user control a two-point line series when it loads, so the chart has an
 * X range from 0 to 4 to display.
 */
using System.Windows.Controls;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.RenderableSeries;

namespace WeldMonitorCommonClasses.Views
{
    public partial class CommonAxis : UserControl
    {
        public CommonAxis()
        {
            InitializeComponent();
        }

        private void sciChartSharedXAxisForAllItems_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // fake data series for series bandwidth to same input as other charts, data wont be used
            XyDataSeries<float, float> timeDataSeries = new XyDataSeries<float, float>();

            // The points are (0,0) and (4,0), so X spans 0 to 4 while Y stays flat at zero.
            timeDataSeries.XValues.Add(0);
            timeDataSeries.XValues.Add(4);

            timeDataSeries.YValues.Add(0);
            timeDataSeries.YValues.Add(0);

            FastLineRenderableSeries line = new FastLineRenderableSeries();
            line.DataSeries = timeDataSeries;
            // Adding the line to the chart's RenderableSeries collection is what makes the chart
            // draw it.
            sciChartSharedXAxisForAllItems.RenderableSeries.Add(line);
        }
    }
}
