// Stand-in for SciChart's viewport managers (SciChart.Charting.ViewportManagers, SciChart WPF
// package). The stand-in surface draws nothing, so it has no viewport to manage: the manager is
// only held by the surface.
namespace SciChart.Charting.ViewportManagers
{
    public interface IViewportManager
    {
    }

    public class DefaultViewportManager : IViewportManager
    {
    }
}
