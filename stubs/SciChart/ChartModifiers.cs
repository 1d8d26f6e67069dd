// Stand-in for SciChart's chart modifiers (SciChart.Charting.ChartModifiers, SciChart WPF
// package): the wheel-zoom modifier that the project's ExtendedMouseWheelZoomModifier derives from,
// with the zoom direction it sets. Nothing hands it mouse events, since the surface draws nothing.
using SciChart.Core.Utility.Mouse;

namespace SciChart.Charting.ChartModifiers
{
    public abstract class ChartModifierBase
    {
        public virtual void OnModifierMouseWheel(ModifierMouseArgs e)
        {
        }
    }

    public class MouseWheelZoomModifier : ChartModifierBase
    {
        public XyDirection XyDirection { get; set; } = XyDirection.XYDirection;
    }
}
