// Stand-in for SciChart's numeric axis (SciChart.Charting.Visuals.Axes, SciChart WPF package): it
// holds the visible range and the tick step of one Y axis of a SciChartSurface; like the surface it
// draws nothing.
using System;
using System.Windows;
using System.Windows.Controls;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Extensions;
using SciChart.Data.Model;

namespace SciChart.Charting.Visuals.Axes
{
    public interface IAxisCore
    {
    }

    public interface IAxisParams
    {
    }

    public class NumericAxis : Control, IAxisCore, IAxisParams
    {
        public static readonly DependencyProperty VisibleRangeProperty = DependencyProperty.Register(
            "VisibleRange", typeof(IRange), typeof(NumericAxis),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private double majorDelta;

        public NumericAxis()
        {
            VisibleRange = new DoubleRange(0, 10);
        }

        public IRange VisibleRange
        {
            get { return (IRange)GetValue(VisibleRangeProperty); }
            set { SetValue(VisibleRangeProperty, value); }
        }

        public int MaxAutoTicks { get; set; } = 10;

        /// <summary>
        /// Step between major ticks. Unless set, the smallest 1, 2 or 5 times a power of ten that
        /// covers the visible range in MaxAutoTicks steps.
        /// </summary>
        public double MajorDelta
        {
            get
            {
                if (majorDelta > 0)
                {
                    return majorDelta;
                }
                double span = Math.Abs(VisibleRange.Max.ToDouble() - VisibleRange.Min.ToDouble()) / Math.Max(1, MaxAutoTicks);
                if (span == 0 || double.IsNaN(span) || double.IsInfinity(span))
                {
                    return 1;
                }
                double power = Math.Pow(10, Math.Floor(Math.Log10(span)));
                foreach (double step in new[] { 1.0, 2.0, 5.0 })
                {
                    if (step * power >= span)
                    {
                        return step * power;
                    }
                }
                return 10 * power;
            }
            set { majorDelta = value; }
        }

        internal SciChartSurface ParentSurface { get; set; }

        /// <summary>
        /// The range that holds the Y values of every series on the surface; the visible range when
        /// there is no data.
        /// </summary>
        public IRange GetMaximumRange()
        {
            double min = double.MaxValue;
            double max = double.MinValue;
            if (ParentSurface != null && ParentSurface.RenderableSeries != null)
            {
                foreach (IRenderableSeries series in ParentSurface.RenderableSeries)
                {
                    if (series.DataSeries == null || series.DataSeries.Count == 0)
                    {
                        continue;
                    }
                    min = Math.Min(min, series.DataSeries.YMin.ToDouble());
                    max = Math.Max(max, series.DataSeries.YMax.ToDouble());
                }
            }
            return min <= max ? new DoubleRange(min, max) : VisibleRange;
        }
    }
}
