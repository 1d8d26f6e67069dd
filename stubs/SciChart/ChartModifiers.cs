// Stand-in for SciChart's chart modifiers (SciChart.Charting.ChartModifiers, SciChart WPF
// package). The SciChartSurface hands its mouse-wheel events to its ChartModifier.
using System;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Core.Extensions;
using SciChart.Core.Utility.Mouse;
using SciChart.Data.Model;

namespace SciChart.Charting.ChartModifiers
{
    public abstract class ChartModifierBase
    {
        public SciChartSurface ParentSurface { get; internal set; }

        public virtual void OnModifierMouseWheel(ModifierMouseArgs e)
        {
        }
    }

    /// <summary>
    /// Zooms the visible range of the surface's axes in XyDirection about their centre: one notch
    /// away from the user narrows the range by a tenth, one towards the user widens it back.
    /// An event with a modifier key held is left to others.
    /// </summary>
    public class MouseWheelZoomModifier : ChartModifierBase
    {
        public XyDirection XyDirection { get; set; } = XyDirection.XYDirection;

        private const double ZoomFraction = 0.1;

        public override void OnModifierMouseWheel(ModifierMouseArgs e)
        {
            if (e.Modifier != MouseModifier.None || ParentSurface == null || e.Delta == 0)
            {
                return;
            }

            double factor = Math.Pow(1.0 - ZoomFraction, e.Delta / 120.0);
            if (XyDirection != XyDirection.YDirection)
            {
                Zoom(ParentSurface.XAxis, factor);
            }
            if (XyDirection != XyDirection.XDirection)
            {
                Zoom(ParentSurface.YAxis, factor);
            }
            e.Handled = true;
        }

        private static void Zoom(NumericAxis axis, double factor)
        {
            if (axis == null || axis.VisibleRange == null)
            {
                return;
            }
            double min = axis.VisibleRange.Min.ToDouble();
            double max = axis.VisibleRange.Max.ToDouble();
            double centre = (min + max) / 2;
            double half = (max - min) / 2 * factor;
            axis.VisibleRange = new DoubleRange(centre - half, centre + half);
        }
    }
}
