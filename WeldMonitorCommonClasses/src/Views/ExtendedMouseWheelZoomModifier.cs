/*
 * Makes the SciChart mouse-wheel zoom choose its axes from the held modifier key before the base
 * zoom runs: Shift zooms only Y, Ctrl zooms both axes, and no key or any other key zooms only X.
 */
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Extensions;
using SciChart.Core.Utility.Mouse;

namespace WeldMonitorCommonClasses.Views
{
    public class ExtendedMouseWheelZoomModifier : MouseWheelZoomModifier
    {
        /// <summary>
        /// Called when a MouseWheel event occurs over the <see cref="SciChartSurface" />
        /// </summary>
        /// <param name="e"></param>
        /// <exclude />
        public override void OnModifierMouseWheel(ModifierMouseArgs e)
        {
            // XyDirection is set again on every wheel event, so the axis choice never carries over
            // from the previous scroll.
            switch (e.Modifier)
            {
                case MouseModifier.Shift:
                    XyDirection = SciChart.Charting.XyDirection.YDirection;
                    // The Shift and Ctrl cases clear the modifier before the base handler receives
                    // the event, while the default branch passes it on unchanged.
                    e.Modifier = MouseModifier.None;
                    break;
                case MouseModifier.Ctrl:
                    XyDirection = SciChart.Charting.XyDirection.XYDirection;
                    e.Modifier = MouseModifier.None;
                    break;
                default:
                    XyDirection = SciChart.Charting.XyDirection.XDirection;
                    break;

            }
            base.OnModifierMouseWheel(e);
        }
    }
}
