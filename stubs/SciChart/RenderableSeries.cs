// Stand-in for SciChart's renderable series (SciChart.Charting.Visuals.RenderableSeries, SciChart
// WPF package): the data and line settings of one series on a SciChartSurface (drawn by nothing).
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;

namespace SciChart.Charting.Visuals.RenderableSeries
{
    public interface IRenderableSeries
    {
        IDataSeries DataSeries { get; set; }
        Color Stroke { get; set; }
    }

    public class FastLineRenderableSeries : IRenderableSeries
    {
        public IDataSeries DataSeries { get; set; }
        public Color Stroke { get; set; }
        public int StrokeThickness { get; set; } = 1;
        public bool AntiAliasing { get; set; } = true;
    }

    public class FastLineRenderableSeriesForMvvm : FastLineRenderableSeries
    {
    }
}
