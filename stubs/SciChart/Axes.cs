// Stand-in for SciChart's numeric axis (SciChart.Charting.Visuals.Axes, SciChart WPF package): it
// holds the visible range, the tick step and the tick/label providers of one axis of a
// SciChartSurface; like the surface it draws nothing.
using System;
using System.Windows;
using System.Windows.Controls;
using SciChart.Charting.Numerics.TickProviders;
using SciChart.Charting.Visuals.Axes.LabelProviders;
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

        public static readonly DependencyProperty TickProviderProperty = DependencyProperty.Register(
            "TickProvider", typeof(ITickProvider), typeof(NumericAxis),
            new PropertyMetadata(null, (d, e) => (e.NewValue as ITickProvider)?.Init((NumericAxis)d)));

        public static readonly DependencyProperty LabelProviderProperty = DependencyProperty.Register(
            "LabelProvider", typeof(ILabelProvider), typeof(NumericAxis),
            new PropertyMetadata(null, (d, e) => (e.NewValue as ILabelProvider)?.Init((NumericAxis)d)));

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

        public ITickProvider TickProvider
        {
            get { return (ITickProvider)GetValue(TickProviderProperty); }
            set { SetValue(TickProviderProperty, value); }
        }

        public ILabelProvider LabelProvider
        {
            get { return (ILabelProvider)GetValue(LabelProviderProperty); }
            set { SetValue(LabelProviderProperty, value); }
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

        internal bool IsXAxis { get; set; }

        /// <summary>
        /// The range that holds the data of every series on the surface along this axis; the
        /// visible range when there is no data.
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
                    min = Math.Min(min, (IsXAxis ? series.DataSeries.XMin : series.DataSeries.YMin).ToDouble());
                    max = Math.Max(max, (IsXAxis ? series.DataSeries.XMax : series.DataSeries.YMax).ToDouble());
                }
            }
            return min <= max ? new DoubleRange(min, max) : VisibleRange;
        }
    }
}
