// Stand-in for SciChart's XyDirection (SciChart.Charting, SciChart WPF package).
namespace SciChart.Charting
{
    public enum XyDirection
    {
        XDirection,
        YDirection,
        XYDirection
    }
}
