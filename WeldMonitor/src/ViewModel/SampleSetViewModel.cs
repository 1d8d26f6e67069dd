using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using ObservableObject = GalaSoft.MvvmLight.ObservableObject;
using GalaSoft.MvvmLight.Command;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Charting.ViewportManagers;
using SciChart.Data.Model;

using WeldMonitorCommonClasses;
using WeldMonitorCommonClasses.Model;

using WeldMonitor.View;
using SciChart.Charting;

namespace WeldMonitor.ViewModel
{
    /// <summary>
    /// View model for one set of channels recorded at the same time. All of its series share one X
    /// and Y range so they can be drawn over one another in a single chart.
    /// </summary>
    public class SampleSetViewModel : ObservableObject
    {
        private string _name;
        private string _description;

        public ReferenceLimits CurrentReferenceLimits { get; set; }

        // Stores the renderable series (each of which have a series and a renderer behavior)
        private ObservableCollection<IRenderableSeriesViewModel> _renderableSeriesViewModelForChannels = new ObservableCollection<IRenderableSeriesViewModel>();
        private double _xMaxAll = 10;
        private DoubleRange _xRange = new DoubleRange(0, 10);
        private double _yMaxAll = 10;
        private Color _color;
        private DoubleRange _yRange = new DoubleRange(0, 10);

        // The visible X range for the channel graphs
        private IRange _sharedXVisibleRange = new DoubleRange(0, 10);
        private GridLength _sharedChannelInfoWidth = new GridLength(140.0);
        // THe list of names of the channels
        private ObservableCollection<string> _channelNames = new ObservableCollection<string>();
        private string _viewName;
        private int _sizeToShowAtOnce = 1000;
        private string _units = "DAQ Counts";
        private List<Color> _lineColorsPalette = ColorPalettes.ColorsForLightBackground0;

        private readonly IViewportManager _viewportManager = new DefaultViewportManager();
        private double _durationInSeconds;
        private bool _isShowFilter;
        private double _yMax;
        // Contains the filters the user has elected to use to control which
        // renderable series are visible on the charts in the group view
        private BindingList<BindingList<TextPairWithSelectedFlag>> _viewFilters = new BindingList<BindingList<TextPairWithSelectedFlag>>();
        private RelayCommand<IRenderableSeriesViewModel> _selectionChangedCommand;

        /// <summary>
        /// Each entry in ListOfSamples becomes one line series, added in list order. samplesSet
        /// must not be null.
        /// </summary>
        public SampleSetViewModel(string viewName, SimultaneousSamplesSet samplesSet, BindingList<BindingList<TextPairWithSelectedFlag>> sampleSetViewFilters)
        {
            RegisterCommands();

            _viewName = viewName;
            _viewFilters = sampleSetViewFilters;

            // Make sure there is a name, use the view name if there isn't
            if (samplesSet.Name.Length == 0)
            {
                // ViewName reads _viewName, so the view name has to be assigned above before this
                // fallback uses it. A null samplesSet.Name throws here rather than falling back.
                _name = ViewName;
            }
            else
            {
                _name = samplesSet.Name;
            }

            Description = samplesSet.Description;

            this.SampleRateInHz = samplesSet.SampleRateInHz;

            this.CreationTime = samplesSet.CreationTime;

            List<XyDataSeries<float, float>> channelData = new List<XyDataSeries<float, float>>();

            // Make and set the x data for the series that we pretend are displayed in an ItemsControl
            double xMax = 0;
            // yMax starts at 0, so if every channel's values are negative the top of the Y range
            // stays at 0.
            double yMax = 0;

            int samplesCount = samplesSet.ListOfSamples.Count;
            for (int i = 0; i < samplesCount; i++)
            {
                XyDataSeries<float, float> sampleXyData = null;
                // sampleXyData is read as soon as ProcessSample returns, so the callback has to
                // have run by then.
                samplesSet.ListOfSamples[i].ProcessSample((sample) =>
                {
                    sampleXyData = VMHelperFunctions.ConvertSamplesToXyDataSeries(sample);
                });


                // The series name is set from the filter pair's Text1, so that
                // GetFilteredRenderableSeries can match series against filter entries by the same
                // text.
                TextPairWithSelectedFlag channelNameFilter = new TextPairWithSelectedFlag(samplesSet.ListOfSamples[i].Name);
                sampleXyData.SeriesName = channelNameFilter.Text1;
                sampleXyData.Tag = samplesSet.ListOfSamples[i].SampleDBID;

                // The colour is picked before this series is added, so the check covers only the
                // earlier channels and each channel gets a colour they have not used.
                Color color = VMHelperFunctions.GetColorThatHasntBeenUsedByRenderSeries(RenderableSeriesViewModelForChannels, _lineColorsPalette);

                LineRenderableSeriesViewModel lineRSVM = new LineRenderableSeriesViewModel
                {
                    DataSeries = sampleXyData,
                    StyleKey = "LineStyle",
                    Stroke = color,
                };

                LineRenderableSeriesViewModel lineRSVM2 = lineRSVM;

                int seriesDataCount = lineRSVM2.DataSeries.Count;
                RenderableSeriesViewModelForChannels.Add(lineRSVM2);

                // Set the correct logical X Range so that the zoom control is shown correctly
                //
                // This means the xMax value must be based on the difference in the last and
                // first values because all of the View Models will be on top of one another
                // in the same chart area, e.g. sharing the same X range.
                // 
                // Its not done with a range as in the example below because in our case the items control
                // dataSource is the set of view models instead of actual values to draw.
                xMax = Math.Max(xMax, samplesSet.ListOfSamples[i].GetDurationInSeconds());

                // Get the max y value - they each have the same y range normally but in 
                // some cases, such as showing the propagation curves, they are different
                // so we'll pick the max range for the entire set of views. Since the y 
                // is generally values, e.g. not zero based X range, we need to use the
                // y min and max
                yMax = Math.Max(yMax, (double)sampleXyData.YMax);
            }

            // Units come from the first channel only. With no samples, or with null units, the
            // default "DAQ Counts" stays.
            if (samplesCount > 0)
            {
                if (samplesSet.ListOfSamples[0].Units != null)
                {
                    Units = samplesSet.ListOfSamples[0].Units;
                }
            }

            _durationInSeconds = xMax;
            _yMax = yMax;

            // Must set wider yRange first or the min max values are
            // not transfered properly - I don't know why this is the case!
            this.YRange = new DoubleRange(0, yMax);

            this.XMaxAll = xMax;
            this.XRange = new DoubleRange(0 /* xMin */, xMax);

            this.YMaxAll = yMax;
            double yBorder = 0.1;
            // The 0.1 margin is in data units, so a set whose largest value is 5 gets a Y range of
            // -0.1 to 5.1, and a set with no samples gets -0.1 to 0.1.
            this.YRange = new DoubleRange(0 - yBorder, yMax + yBorder);

            // Convert the channel names range for keeping selected or not into TextPairWithSelectedFlags
            foreach (string channelName in samplesSet.ChannelNames)
            {
                TextPairWithSelectedFlag tpwsf = new TextPairWithSelectedFlag(channelName);
                _channelNames.Add(tpwsf.Text1);
            }
        }


        public RelayCommand<IRenderableSeriesViewModel> SelectionChangedCommand
        {
            get { return _selectionChangedCommand; }
            set { _selectionChangedCommand = value; }
        }

        private void ExecuteSelectSeriesCommand(object parameter)
        {
            IRenderableSeriesViewModel item = _renderableSeriesViewModelForChannels.FirstOrDefault(s => s.IsSelected == true);

            if (item != null)
            {
                bool isSelected = item.IsSelected;
            }
        }

        private bool CanSelectSeriesCommand(object parameter)
        {
            return true;
        }

        private void RegisterCommands()
        {
            // This is run first in the constructor, so the command exists before any other state
            // is set up.
            this._selectionChangedCommand = new RelayCommand<IRenderableSeriesViewModel>(ExecuteSelectSeriesCommand, CanSelectSeriesCommand);
        }

        public BindingList<BindingList<TextPairWithSelectedFlag>> ViewFilters
        {
            get { return _viewFilters; }
            set
            {
                Set(() => ViewFilters, ref _viewFilters, value);
            }
        }


        public IViewportManager ViewportManager { get { return _viewportManager; } }



        public DateTime CreationTime { get; set; }


        public ObservableCollection<IRenderableSeriesViewModel> RenderableSeriesViewModelForChannels
        {
            get { return _renderableSeriesViewModelForChannels; }
            set { Set(() => RenderableSeriesViewModelForChannels, ref _renderableSeriesViewModelForChannels, value); }
        }

        public string Name
        {
            get { return _name; }
            set { Set(() => Name, ref _name, value); }
        }

        public int SampleRateInHz { get; private set; }

        public Color Stroke
        {
            get { return _color; }
            set { Set(() => Stroke, ref _color, value); }
        }

        public override string ToString()
        {
            string s = "Name: " + Name + " ";
            s += "Description: " + Description + " ";
            // NSamples is the number of line series, which is one per entry in the sample set.
            s += "NSamples: " + RenderableSeriesViewModelForChannels.Count.ToString();
            s += " Channels: ";
            foreach (string channelName in ChannelNames)
            {
                s += channelName + " ";
            }
            s += " recorded @ " + SampleRateInHz.ToString() + "Hz";

            return s;
        }

        /// <summary>
        /// One line series per recorded channel.
        /// </summary>
        public int Count
        {
            get { return this.RenderableSeriesViewModelForChannels.Count; }
        }

        public double YMax { get { return _yMax; } set { _yMax = value; } }

        public double DurationInSeconds { get { return _durationInSeconds; } set { _durationInSeconds = value; } }

        public bool IsShowFilter
        {
            get { return _isShowFilter; }
            set { Set(() => IsShowFilter, ref _isShowFilter, value); }
        }

        /// <summary>
        /// XMaxAll, YMaxAll, YMax, DurationInSeconds and Units raise no change notification, so
        /// bindings only see the values they have when the binding is first read.
        /// </summary>
        public double XMaxAll
        {
            get { return _xMaxAll; }
            set { _xMaxAll = value; }
        }

        public double YMaxAll
        {
            get { return _yMaxAll; }
            set { _yMaxAll = value; }
        }

        public DoubleRange XRange
        {
            get { return _xRange; }
            set { Set(() => XRange, ref _xRange, value); }
        }

        public DoubleRange YRange
        {
            get { return _yRange; }
            set { Set(() => YRange, ref _yRange, value); }
        }

        public GridLength SharedChannelInfoWidth
        {
            get
            {
                return _sharedChannelInfoWidth;
            }

            set
            {
                if (_sharedChannelInfoWidth == value)
                {
                    return;
                }
                Set(ref _sharedChannelInfoWidth, value);
            }
        }

        public IRange SharedXVisibleRange
        {
            get { return _sharedXVisibleRange; }
            set
            {
                // For IRange, == compares references, so a new range with the same bounds still
                // goes through to Set.
                if (_sharedXVisibleRange == value)
                {
                    return;
                }
                Set(ref _sharedXVisibleRange, value);
            }
        }

        public ObservableCollection<string> ChannelNames
        {
            get { return _channelNames; }
            set { Set(ref _channelNames, value); }
        }

        public string ViewName
        {
            get { return _viewName; }
            set { Set(ref _viewName, value); }
        }

        public int SizeToShowAtOnce
        {
            get { return _sizeToShowAtOnce; }
            set { Set(ref _sizeToShowAtOnce, value); }
        }

        public string Description
        {
            get { return _description; }
            set { Set(ref _description, value); }
        }

        /// <summary>
        /// Returns the series whose SeriesName exactly matches the Text1 of a selected filter
        /// entry, in series order. Series that match no entry are left out, and duplicate filter
        /// entries add nothing extra.
        /// </summary>
        public static ObservableCollection<IRenderableSeriesViewModel> GetFilteredRenderableSeries(SampleSetViewModel ssViewModel, BindingList<TextPairWithSelectedFlag> filterSelection)
        {
            ObservableCollection<IRenderableSeriesViewModel> filteredRSVMSet = new ObservableCollection<IRenderableSeriesViewModel>();

            // If there isn't a formed viewmodel in the xamlforms or in the flow do nothing!
            if (ssViewModel == null)
            {
                return filteredRSVMSet;
            }

            // If the filters aren't available, use everything
            if (filterSelection == null)
            {
                // This hands back the view model's own collection rather than a copy, so changes
                // made to it by the caller change the view model too.
                return ssViewModel.RenderableSeriesViewModelForChannels;
            }

            // Filter out the renderable series from filterSelection where IsSelection is true...
            // to build a list of whether the renderable series should be in the filtered set
            List<string> filteredSeries = new List<string>();
            foreach (TextPairWithSelectedFlag tpwsf in filterSelection)
            { 
                if (tpwsf.IsSelected)
                {
                    filteredSeries.Add(tpwsf.Text1);
                }
            }
                
            foreach (IRenderableSeriesViewModel rsvm in ssViewModel.RenderableSeriesViewModelForChannels)
            {
                // This is an exact, case-sensitive string match.
                if (filteredSeries.Contains(rsvm.DataSeries.SeriesName))
                {
                    filteredRSVMSet.Add(rsvm);
                }
            }

            return filteredRSVMSet;
        }

        /// <summary>
        /// This throws InvalidOperationException when the set has no series.
        /// </summary>
        public IRenderableSeriesViewModel FirstRenderableSeries { get { return RenderableSeriesViewModelForChannels.First(); } }

        public string Units { get { return _units; } set { _units = value; } }
    }
}
