/*
 * Backs one SciChart chart view. It holds the line series drawn against the main Y axis and a
 * second collection for series with integer Y values, plus bound titles, visibility, legend and
 * size settings that each raise PropertyChanged when set. AddSeries scans the Y range of the new
 * series and of all plotted ones, and switches the tick label format to scientific when the
 * largest value is very large or very small. The view supplies ResetVisibleRange, which the
 * SharedXVisibleRange setter calls to push a new X range into the chart. Dispose detaches
 * listeners first and then drops the collections and providers, so the instance cannot be used
 * afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Charting.Model;
using SciChart.Charting.Visuals;
using SciChart.Core;
using SciChart.Core.Extensions;
using SciChart.Data;
using SciChart.Data.Model;
using SciChart.Charting.Model.DataSeries;
using WeldMonitorCommonClasses.Model;
using SciChart.Charting;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Numerics.TickProviders;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Charting.ViewportManagers;
using SciChart.Charting.Modifiers;
using System.Diagnostics.Eventing.Reader;
using static System.Net.Mime.MediaTypeNames;

namespace WeldMonitorCommonClasses.ViewModel
{
    /// <summary>
    /// ViewModel to interact with a PlotContainerView in MVVM pattern
    /// </summary>
    public class PlotContainerViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Signature of the callback the view assigns to ResetVisibleRange; it receives the range
        /// that SharedXVisibleRange was just set to.
        /// </summary>
        public delegate void delegateResetVisibleRange(IRange vRange);

        public ObservableCollection<IRenderableSeries> PlotDataSeries { get; set; }
        public ObservableCollection<IRenderableSeries> BinaryPlotDataSeries { get; set; }

        public delegateResetVisibleRange ResetVisibleRange { get; set; }
        public ILabelProvider BinaryDataLabelProvider { get; set; } = null;

        public ITickProvider ReferenceLimitsTickProvider { get; set; } = null;
        public ILabelProvider ChannelReferenceLimitsLabelProvider { get; set; } = new ChannelReferenceLimitsLabelProvider();
        public ITickProvider ChannelReferenceLimitsTickProvider { get; set; } = new BinaryDataTickProvider();

        /// <summary>
        /// Its ExponentString is appended to the Y axis title in the YAxisTitle getter, so this
        /// must stay non-null while the title is read.
        /// </summary>
        public CustomTickLabel1 TickLabelProvider { get; set; } = new CustomTickLabel1();
        
        private Visibility mainXAxisVisibility = Visibility.Visible;

        public Visibility MainXAxisVisibility
        {
            get { return mainXAxisVisibility; }
            set
            {
                mainXAxisVisibility = value;
                OnPropertyChanged("MainXAxisVisibility");
            }
        }

        private Visibility refLimitsStatusVisibility = Visibility.Collapsed;
        public Visibility RefLimitsStatusVisibility
        {
            get { return refLimitsStatusVisibility; }
            set
            {
                refLimitsStatusVisibility = value;
                OnPropertyChanged("RefLimitsStatusVisibility");
            }
        }
        private string xAxisTitle = "";

        public string XAxisTitle
        {
            get { return xAxisTitle; }
            set
            {
                xAxisTitle = value;
                OnPropertyChanged("XAxisTitle");
            }
        }
        private string yAxisTitle = "";

        public string YAxisTitle
        {
            // Returns the stored title followed by TickLabelProvider.ExponentString, so the value
            // read back can differ from the value set; only setting YAxisTitle raises its change
            // notification.
            get { return yAxisTitle + TickLabelProvider.ExponentString; }
            set
            {
                yAxisTitle = value;
                OnPropertyChanged("YAxisTitle");
            }
        }


        /// <summary>
        /// Empty by default; AddSeries sets it to a scientific format, and nothing in this class
        /// sets it back.
        /// </summary>
        private string tickLabelFormat = "";
        public string TickLabelFormat
        {
            get { return tickLabelFormat; }
            set
            {
                tickLabelFormat = value;
                OnPropertyChanged("TickLabelFormat");
            }
        }

        private string chartTitle = "";
        public string ChartTitle
        {
            get { return chartTitle; }
            set
            {
                chartTitle = value;
                OnPropertyChanged("ChartTitle");
            }
        }

        /// <summary>
        /// Text of the legend menu item, kept by DoToggleLegend as the action the next click will
        /// take.
        /// </summary>
        private string legendMenuHeader = "Hide Legend";
        public string LegendMenuHeader
        {
            get { return legendMenuHeader; }
            set
            {
                legendMenuHeader = value;
                OnPropertyChanged("LegendMenuHeader");
            }
        }

        private bool showLegend = true;
        public bool ShowLegend
        {
            get { return showLegend; }
            set
            {
                showLegend = value;
                OnPropertyChanged("ShowLegend");
            }
        }


        private bool drawYAxisBands = true;
        public bool DrawYAxisBands
        {
            get { return drawYAxisBands; }
            set
            {
                drawYAxisBands = value;
                OnPropertyChanged("DrawYAxisBands");
            }
        }

        private int minimumHeight = 202;
        public int MinimumHeight
        {
            get { return minimumHeight; }
            set
            {
                minimumHeight = value;
                OnPropertyChanged("MinimumHeight");
            }
        }

        private int initialHeight = 202;
        public int InitialHeight
        {
            get { return initialHeight; }
            set
            {
                initialHeight = value;
                OnPropertyChanged("InitialHeight");
            }

        }

        private XyDirection xyDirection = XyDirection.YDirection;   // YDirection vertical
        public XyDirection XyDirection
        {
            get { return xyDirection; }
            set
            {
                xyDirection = value;
                OnPropertyChanged("XyDirection");
            }
        }

        // this is for the CustomViewportManager class
        private IViewportManager viewPortManager = new CustomViewPortManager();
        public IViewportManager ViewPortManager
        {
            get
            {
                return viewPortManager;
            }
            set
            {
                viewPortManager = value;
                OnPropertyChanged("ViewPortManager");
            }

        }

        /// <summary>
        /// Setting the titles through their properties raises PropertyChanged, but no handler can
        /// be attached yet, so nothing is notified.
        /// </summary>
        public PlotContainerViewModel()
        {
            PlotDataSeries = new ObservableCollection<IRenderableSeries>();
            BinaryPlotDataSeries = new ObservableCollection<IRenderableSeries>();

            XAxisTitle = "Time (sec.)";
            YAxisTitle = "dB";
           
            // Create the relaycommands
            CreateToggleLegend();
            CreateMouseUp();
        }

        /// <summary>
        /// Empty finalizer; Dispose calls GC.SuppressFinalize, so disposed instances are not queued
        /// for it.
        /// </summary>
        ~PlotContainerViewModel()
        {
        }

        #region Dispose Pattern

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);  //don't bother with the finalizer
        }

        private bool disposed = false;
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Free other state (managed objects).

                    // Release references to free up memory that is no longer used
                    ResetVisibleRange = null;
                    // Cleared before the properties below are reset, so the ViewPortManager
                    // setter's OnPropertyChanged finds no handler and the view gets no change
                    // notifications during teardown.
                    PropertyChanged = null;

                    // Clear raises a collection reset to anything bound to PlotDataSeries before
                    // the reference is dropped; after this, AddSeries, RemoveSeries and
                    // ClearPlotDataSeries throw NullReferenceException.
                    PlotDataSeries.Clear();
                    PlotDataSeries = null;
                    ViewPortManager = null;

                    BinaryPlotDataSeries = null;
                    ChannelReferenceLimitsLabelProvider = null;
                    ChannelReferenceLimitsTickProvider = null;
                    // With TickLabelProvider null, reading YAxisTitle throws
                    // NullReferenceException.
                    TickLabelProvider = null;
                    disposed = true;
                }
            }
        }


        #endregion Dispose Pattern

        #region ToggleLegend

        public ICommand ToggleLegend
        {
            get;
            internal set;
        }
        private bool CanExecuteToggleLegend(object obj)
        {
            return true;
        }

        private void CreateToggleLegend()
        {
            ToggleLegend = new RelayCommand(ToggleLegendExecute, CanExecuteToggleLegend);
        }
        private void ToggleLegendExecute(object obj)
        {
            DoToggleLegend();
        }
        /// <summary>
        /// From the default shown state, one call hides the legend and sets the header to Show
        /// Legend; a second call restores both.
        /// </summary>
        public void DoToggleLegend()
        {
            if (ShowLegend)
            {
                ShowLegend = false;
                LegendMenuHeader = "Show Legend";
            }
            else
            {
                ShowLegend = true;
                LegendMenuHeader = "Hide Legend";
            }
        }

    #endregion ToggleLegend

    #region MouseUp
    public ICommand MouseUp
    {
        get;
        internal set;
    }
    private bool CanExecuteMouseUp(object obj)
    {
        return true;
    }

    private void CreateMouseUp()
    {
        MouseUp = new RelayCommand(MouseUpExecute, CanExecuteMouseUp);
    }
    private void MouseUpExecute(object obj)
    {
        DoMouseUp();
    }

    /// <summary>
    /// Raises PropertyChanged with the name MouseUp, the command's own property name, so a listener
    /// keyed on that name can react; no view model state changes.
    /// </summary>
    public void DoMouseUp()
    {
        // Called in code to let the view know the vm has changed
        OnPropertyChanged("MouseUp");
    }
    #endregion MouseUp

    /// <summary>
    /// Adds a SciChart data series to the Plot.
    /// </summary>
    public void AddSeries(XyDataSeries<float, float> xySeries, System.Windows.Media.Color color)
    {
        // The new series' YMax and YMin are narrowed to float precision before being compared with
        // the existing series.
        double max = Convert.ToSingle(xySeries.YMax.ToDouble());
        double min = Convert.ToSingle(xySeries.YMin.ToDouble());
        if (PlotDataSeries.Count > 0)
        {
            // Every item in PlotDataSeries is cast to FastLineRenderableSeries, so any other
            // renderable series type placed in the collection makes this loop throw
            // InvalidCastException; series added by AddSeriesNoResampling are included in the
            // scan.
            foreach (FastLineRenderableSeries rs in PlotDataSeries)
            {
                float max1 = Convert.ToSingle(rs.DataSeries.YMax);
                if (max1 > max)
                {
                    max = max1;
                }
                float min1 = Convert.ToSingle(rs.DataSeries.YMin);
                if (min1 < min)
                {
                    min = min1;
                }
            }
        }

            // Only the largest YMax decides the format: |log10(max)| >= 3 means a magnitude of at
            // least 1000 or at most 0.001. For example, max 2500 gives about 3.4 and max 0.0005
            // gives about -3.3, and both switch to 0.0#E+0; max 0 gives negative infinity, whose
            // absolute value also switches it.
            double logMax = Math.Log10(Math.Abs(max));
            if ((Math.Abs(logMax)) >= 3)
            {
                TickLabelFormat = "0.0#E+0";
            }

            FastLineRenderableSeries fastLineSeries = new FastLineRenderableSeries();
            fastLineSeries.DataSeries = xySeries;
            // You can set the RenderableSeries colour by changing the Fill or Stroke
            fastLineSeries.Stroke = color;
            // Adding to the ObservableCollection raises CollectionChanged, which is how a bound
            // chart learns of the new series.
            PlotDataSeries.Add(fastLineSeries);
        }

        /// <summary>
        /// Adds a SciChart data series to the Plot.
        /// </summary>
        public void AddRightSeries(XyDataSeries<float, int> xySeries, System.Windows.Media.Color color)
        {
        // Goes into BinaryPlotDataSeries with integer Y values and takes no part in the Y range
        // scan or the tick label format.
        FastLineRenderableSeries fastLineSeries = new FastLineRenderableSeries();
        fastLineSeries.DataSeries = xySeries;
        // You can set the RenderableSeries colour by changing the Fill or Stroke
        fastLineSeries.Stroke = color;
        BinaryPlotDataSeries.Add(fastLineSeries);
        }

        /// <summary>
        /// Adds a series as it is, drawn at every point and leaving the tick label format alone
        /// (used for reference limit bands).
        /// </summary>
        public void AddSeriesNoResampling(XyDataSeries<float, float> xySeries, System.Windows.Media.Color color)
        {
            // Added to the same PlotDataSeries collection, so later AddSeries calls still include
            // this series when finding the largest Y value.
            PlotDataSeries.Add(new FastLineRenderableSeries { DataSeries = xySeries, Stroke = color });
        }

        /// <summary>
        /// Removes the plotted series with that series name.
        /// </summary>
        public void RemoveSeries(string seriesName)
        {
            // The matches are copied with ToList first because removing from the collection while
            // enumerating it would throw InvalidOperationException. Every series with that name is
            // removed, and a null seriesName also matches series that have no DataSeries.
            foreach (var rs in PlotDataSeries.Where(x => x.DataSeries?.SeriesName == seriesName).ToList())
            {
                PlotDataSeries.Remove(rs);
            }
        }

        /// <summary>
        /// Starts at 0 to 10 until the view or another view model sets it.
        /// </summary>
        private IRange _sharedXVisibleRange = new DoubleRange(0, 10);
        public IRange SharedXVisibleRange
        {
            get { return _sharedXVisibleRange; }
            set
            {
                // The == here compares references, so assigning a new range object with the same
                // bounds still calls ResetVisibleRange and raises the notification.
                if (_sharedXVisibleRange == value) return;
                _sharedXVisibleRange = value;
                // Now reset the axis visible range on the plot to be
                // the same as the maximum range indicated by the range bar
                ResetVisibleRange(_sharedXVisibleRange);
                OnPropertyChanged("SharedXVisibleRange");
            }
        }

        private AxisCollection yaxes = new AxisCollection();
        public AxisCollection YAxes
        {
            get { return yaxes; }
            set
            {
                yaxes = value;
                OnPropertyChanged("YAxes");
            }
        }

        /// <summary>
        /// This clears all the series that have been plotted, 
        /// preparatory to plotting data from a different file
        /// </summary>
        public void ClearPlotDataSeries()
        {
            // clear off all the details of the graph
            PlotDataSeries.Clear();
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local so an unsubscribe on another thread between the
            // null check and the call cannot leave it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion INotifyPropertyChanged implementation
    }
}
