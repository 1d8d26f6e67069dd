// Stand-in for SciChart's chart control SciChartSurface (SciChart.Charting.Visuals, SciChart WPF
// package): a plain WPF Control that holds the series, axes, viewport manager and modifier set on
// it and hands mouse-wheel events to the modifier. It draws nothing.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Model;
using SciChart.Charting.ViewportManagers;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Utility.Mouse;

namespace SciChart.Charting.Visuals
{
    public class SciChartSurface : Control
    {
        public static readonly DependencyProperty RenderableSeriesProperty = DependencyProperty.Register(
            "RenderableSeries", typeof(ObservableCollection<IRenderableSeries>), typeof(SciChartSurface));

        public static readonly DependencyProperty XAxisProperty = DependencyProperty.Register(
            "XAxis", typeof(NumericAxis), typeof(SciChartSurface),
            new PropertyMetadata(null, (d, e) => ((SciChartSurface)d).Attach(e.NewValue as NumericAxis, true)));

        public static readonly DependencyProperty YAxisProperty = DependencyProperty.Register(
            "YAxis", typeof(NumericAxis), typeof(SciChartSurface),
            new PropertyMetadata(null, (d, e) => ((SciChartSurface)d).Attach(e.NewValue as NumericAxis, false)));

        public static readonly DependencyProperty YAxesProperty = DependencyProperty.Register(
            "YAxes", typeof(AxisCollection), typeof(SciChartSurface),
            new PropertyMetadata(null, OnYAxesChanged));

        public static readonly DependencyProperty ViewportManagerProperty = DependencyProperty.Register(
            "ViewportManager", typeof(IViewportManager), typeof(SciChartSurface));

        public static readonly DependencyProperty ChartModifierProperty = DependencyProperty.Register(
            "ChartModifier", typeof(ChartModifierBase), typeof(SciChartSurface),
            new PropertyMetadata(null, OnChartModifierChanged));

        private int suspendCount;

        public SciChartSurface()
        {
            RenderableSeries = new ObservableCollection<IRenderableSeries>();
        }

        public ObservableCollection<IRenderableSeries> RenderableSeries
        {
            get { return (ObservableCollection<IRenderableSeries>)GetValue(RenderableSeriesProperty); }
            set { SetValue(RenderableSeriesProperty, value); }
        }

        public NumericAxis XAxis
        {
            get { return (NumericAxis)GetValue(XAxisProperty); }
            set { SetValue(XAxisProperty, value); }
        }

        public NumericAxis YAxis
        {
            get { return (NumericAxis)GetValue(YAxisProperty); }
            set { SetValue(YAxisProperty, value); }
        }

        public AxisCollection YAxes
        {
            get { return (AxisCollection)GetValue(YAxesProperty); }
            set { SetValue(YAxesProperty, value); }
        }

        public IViewportManager ViewportManager
        {
            get { return (IViewportManager)GetValue(ViewportManagerProperty); }
            set { SetValue(ViewportManagerProperty, value); }
        }

        public ChartModifierBase ChartModifier
        {
            get { return (ChartModifierBase)GetValue(ChartModifierProperty); }
            set { SetValue(ChartModifierProperty, value); }
        }

        /// <summary>
        /// True while a SuspendUpdates token is not yet disposed.
        /// </summary>
        public bool IsSuspended { get { return suspendCount > 0; } }

        public IDisposable SuspendUpdates()
        {
            suspendCount++;
            return new UpdateSuspender(this);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (ChartModifier == null || e.Handled)
            {
                return;
            }
            MouseModifier modifier = MouseModifier.None;
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                modifier = MouseModifier.Ctrl;
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                modifier = MouseModifier.Shift;
            }
            ModifierMouseArgs args = new ModifierMouseArgs(e.GetPosition(this), e.Delta, modifier);
            ChartModifier.OnModifierMouseWheel(args);
            e.Handled = args.Handled;
        }

        private void Attach(NumericAxis axis, bool isXAxis)
        {
            if (axis != null)
            {
                axis.ParentSurface = this;
                axis.IsXAxis = isXAxis;
            }
        }

        private static void OnYAxesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SciChartSurface surface = (SciChartSurface)d;
            AxisCollection oldAxes = e.OldValue as AxisCollection;
            if (oldAxes != null)
            {
                oldAxes.CollectionChanged -= surface.YAxesCollectionChanged;
            }
            AxisCollection newAxes = e.NewValue as AxisCollection;
            if (newAxes != null)
            {
                newAxes.CollectionChanged += surface.YAxesCollectionChanged;
                foreach (NumericAxis axis in newAxes)
                {
                    surface.Attach(axis, false);
                }
            }
        }

        private void YAxesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (NumericAxis axis in e.NewItems)
                {
                    Attach(axis, false);
                }
            }
        }

        private static void OnChartModifierChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChartModifierBase modifier = e.NewValue as ChartModifierBase;
            if (modifier != null)
            {
                modifier.ParentSurface = (SciChartSurface)d;
            }
        }

        private sealed class UpdateSuspender : IDisposable
        {
            private SciChartSurface surface;

            public UpdateSuspender(SciChartSurface surface)
            {
                this.surface = surface;
            }

            public void Dispose()
            {
                if (surface != null)
                {
                    surface.suspendCount--;
                    surface = null;
                }
            }
        }
    }
}
