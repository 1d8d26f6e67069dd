// Stand-in for SciChart's chart control SciChartSurface (SciChart.Charting.Visuals, SciChart WPF
// package): a plain WPF Control that holds the series, Y axes and viewport manager set on it. It
// draws nothing.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using SciChart.Charting.Model;
using SciChart.Charting.ViewportManagers;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;

namespace SciChart.Charting.Visuals
{
    public class SciChartSurface : Control
    {
        public static readonly DependencyProperty RenderableSeriesProperty = DependencyProperty.Register(
            "RenderableSeries", typeof(ObservableCollection<IRenderableSeries>), typeof(SciChartSurface));

        /// <summary>
        /// YAxes starts as null in this stub, so it must be set before axes are added, unlike
        /// SciChart's surface, which starts with an empty collection.
        /// </summary>
        public static readonly DependencyProperty YAxesProperty = DependencyProperty.Register(
            "YAxes", typeof(AxisCollection), typeof(SciChartSurface),
            new PropertyMetadata(null, OnYAxesChanged));

        /// <summary>
        /// ViewportManager stays null here until set, unlike SciChart's surface, which uses a
        /// DefaultViewportManager by default.
        /// </summary>
        public static readonly DependencyProperty ViewportManagerProperty = DependencyProperty.Register(
            "ViewportManager", typeof(IViewportManager), typeof(SciChartSurface));

        public SciChartSurface()
        {
            RenderableSeries = new ObservableCollection<IRenderableSeries>();
        }

        public ObservableCollection<IRenderableSeries> RenderableSeries
        {
            get { return (ObservableCollection<IRenderableSeries>)GetValue(RenderableSeriesProperty); }
            set { SetValue(RenderableSeriesProperty, value); }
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

        /// <summary>
        /// Nothing is drawn, so there is nothing to hold back while the token lives.
        /// </summary>
        public IDisposable SuspendUpdates()
        {
            return new UpdateSuspender();
        }

        private void Attach(NumericAxis axis)
        {
            if (axis != null)
            {
                axis.ParentSurface = this;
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
                    surface.Attach(axis);
                }
            }
        }

        private void YAxesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (NumericAxis axis in e.NewItems)
                {
                    Attach(axis);
                }
            }
        }

        private sealed class UpdateSuspender : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
