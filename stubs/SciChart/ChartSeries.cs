// Stand-in for SciChart's series view models (SciChart.Charting.Model.ChartSeries, SciChart WPF
// package): what a view binds to draw one line.
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;

namespace SciChart.Charting.Model.ChartSeries
{
    public interface IRenderableSeriesViewModel
    {
        IDataSeries DataSeries { get; set; }
        bool IsSelected { get; set; }
    }

    public class LineRenderableSeriesViewModel : IRenderableSeriesViewModel
    {
        public IDataSeries DataSeries { get; set; }
        public bool IsSelected { get; set; }

        /// <summary>
        /// Key of the style resource the view applies to the line.
        /// </summary>
        public string StyleKey { get; set; }

        public Color Stroke { get; set; }
    }
}
