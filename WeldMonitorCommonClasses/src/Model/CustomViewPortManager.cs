using SciChart.Charting.ViewportManagers;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// Viewport manager of the plots (PlotContainerViewModel.ViewPortManager); it keeps the
    /// default behaviour.
    /// </summary>
    public class CustomViewPortManager : DefaultViewportManager
    {
    }
}
