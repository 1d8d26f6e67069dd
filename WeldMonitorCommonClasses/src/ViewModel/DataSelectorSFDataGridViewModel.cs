using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.ComponentModel; // needed for property changed interface
using System.Collections.ObjectModel;

using WeldMonitorCommonClasses.Model.DataAccess;
using WeldMonitorCommonClasses.Model;
using System.Windows;
using System.IO;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.Grid;


namespace WeldMonitorCommonClasses.ViewModel
{
    /// <summary>
    /// Backs the sample selector window. It filters allSamples by most-recent count or by date
    /// range and wraps each sample in a ticked SampleSelector. On OK it collects the ticked grid
    /// rows into SelectedSamples and stores the selector state in SavedDataSelector.
    /// </summary>
    public class DataSelectorSFDataGridViewModel : INotifyPropertyChanged
    {
        // Raised when the Data Selector Window should be closed; the caller traps it
        // and closes the data selector window.
        public event EventHandler CloseWindow;

        #region Save and restore

        /// <summary>
        /// Restore only applies this after Save has set ContainsSavedData; the constructor starts
        /// with an empty instance.
        /// </summary>
        public SavedDataSelector SavedDataSelector { get; set; }

        #region Selected indexes

        #region Properties

        private bool allSelected = true;

        /// <summary>
        /// Only stores and notifies; the rows are ticked or unticked by SetItems.
        /// </summary>
        public bool AllSelected { get => allSelected; set
            {
                if (allSelected != value)
                {
                    allSelected = value;
                    OnPropertyChanged("AllSelected");
                }
            } }

        /// <summary>
        /// Affects only rows in the current FilteredSampleList. The list is rebuilt on every filter
        /// change, so these ticks last until the next refilter.
        /// </summary>
        public void SetItems(bool selected)
        {
            foreach (var item in FilteredSampleList)
            {
                item.Selected = selected;
            }
            OnPropertyChanged("FilteredSampleList"); 
        }

        private bool mostRecentChecked = true;

        /// <summary>
        /// Setting true reloads the list by count; setting false leaves the list as it is. This
        /// flag and DateRangeChecked are independent and do not clear each other.
        /// </summary>
        public bool MostRecentChecked { get => mostRecentChecked; set 
            { 
                if(mostRecentChecked != value)
                {
                    mostRecentChecked = value;
                    if (mostRecentChecked)
                    {
                        // Convert.ToInt32 throws FormatException on non-numeric text; the offered
                        // values are "10", "20" and "50".
                        GetFilteredSampleList(Convert.ToInt32(MostRecent));
                    }
                    OnPropertyChanged("MostRecentChecked");
                }
            } }

        private string mostRecent = "10";

        public ObservableCollection<String> MostRecentSelectors { get; set; }

        public string MostRecent
        {
            get { return mostRecent; }
            set
            {
                if (mostRecent != value)
                {
                    mostRecent = value;
                    // In date-range mode a new count is only stored; it takes effect when
                    // MostRecentChecked is next set true.
                    if(mostRecentChecked)
                    {
                        GetFilteredSampleList(Convert.ToInt32(mostRecent));
                    }
                    OnPropertyChanged("MostRecent");
                }
            }
        }

        private bool dateRangeChecked;

        public bool DateRangeChecked { get => dateRangeChecked; set 
            { 
                if(dateRangeChecked != value)
                {
                    dateRangeChecked = value;
                    if (dateRangeChecked)
                    {
                        // Must run before the filter, which reads selectionStartDate and
                        // selectionEndDate.
                        UpdateStartEndDates();
                        GetFilteredSampleList();    //applies from selectionstart to end dates
                    }
                    OnPropertyChanged("DateRangeChecked");
                }
            } }

        private string dateRange = "";

        public ObservableCollection<String> DateRangeSelectors { get; set; }

        public string DateRange
        {
            get { return dateRange; }
            set
            {
                if (dateRange != value)
                {
                    dateRange = value;
                    // Exact match against the selector text. The custom pickers are seeded from
                    // the range currently showing. The end date is copied first because setting
                    // CustomStartDate recomputes selectionEndDate from the old CustomEndDate.
                    if (dateRange == "Custom date range")
                    {
                        CustomDateRangeVisibility = Visibility.Visible;
                        DateTime temp = selectionEndDate;
                        CustomStartDate = selectionStartDate;
                        CustomEndDate = temp;
                    }
                    else
                    {
                        CustomDateRangeVisibility = Visibility.Hidden;
                    }

                    // False during construction, when allSamples is not loaded yet.
                    if (initialized && dateRangeChecked) // just avoids multiple updates on initialization
                    {
                        UpdateStartEndDates();
                        GetFilteredSampleList();
                    }
                    OnPropertyChanged("DateRange");
                }
            }
        }

        private Visibility customDateRangeVisibility = Visibility.Hidden;

        public Visibility CustomDateRangeVisibility { get => customDateRangeVisibility; set 
            { 
                customDateRangeVisibility = value; 
                OnPropertyChanged("CustomDateRangeVisibility"); 
            } 
        }
       
        private DateTime customStartDate;

        public DateTime CustomStartDate { get => customStartDate; set 
            {
                // Only the calendar day is compared, so a time-of-day change alone does not
                // refilter.
                if (customStartDate.Date != value.Date)
                {
                    customStartDate = value;

                    if (initialized && dateRangeChecked) // just avoids multiple updates on initialization
                    {
                        UpdateStartEndDates();
                        GetFilteredSampleList();
                    }

                    OnPropertyChanged("CustomStartDate");
                }
            } 
        }
       
        private DateTime customEndDate;

        public DateTime CustomEndDate { get => customEndDate; set 
            {
                if (customEndDate != value)
                {
                    customEndDate = value;

                    if (initialized && dateRangeChecked)
                    {
                        UpdateStartEndDates();
                        GetFilteredSampleList();
                    }

                    OnPropertyChanged("CustomEndDate");
                }
            } 
        }

        // these are the actual dates between which we are filtering
        private DateTime selectionStartDate;
        /// <summary>
        /// Only the .Date parts are used, and both ends are inclusive.
        /// </summary>
        private DateTime selectionEndDate;

        // includes all available dates from database, even before relative dates are computed
        private DateTime OldestDate;
        private DateTime NewestDate;

        /// <summary>
        /// Set true only at the end of the constructor.
        /// </summary>
        private bool initialized;

        #endregion  Properties

        #endregion  Selected indexes

        #region Sample collections

        /// <summary>
        /// all samples, any version
        /// </summary>
        private List<Samplev1> allSamples;

        #region list for grid

        #region Properties

        /// <summary>
        /// The setter does not notify; the methods that replace the list raise FilteredSampleList
        /// themselves.
        /// </summary>
        private ObservableCollection<SampleSelector> filteredSampleList = new ObservableCollection<SampleSelector>();
        public ObservableCollection<SampleSelector> FilteredSampleList
        {
            get { return filteredSampleList; }
            set
            {
                filteredSampleList = value;
            }
        }

        /// <summary>
        /// List of selected samples
        /// </summary>
        /// 
        private List<Samplev1> selectedSamples = new List<Samplev1>();
        /// <summary>
        /// Filled only by the OK command, in grid record order.
        /// </summary>
        public List<Samplev1> SelectedSamples
        {
            get { return selectedSamples; }
            set
            {
                selectedSamples = value;
            }
        }
        #endregion Properties
        #endregion list for grid

        #endregion Sample collections

        #region Methods

        /// <summary>
        /// Order matters. The selector setters run before allSamples is loaded. They do not filter
        /// only because MostRecentChecked and MostRecent already hold true and "10", and DateRange
        /// is guarded by initialized. Changing those field defaults would filter a null list and
        /// throw.
        /// </summary>
        public DataSelectorSFDataGridViewModel()
        {
            // to support reload
            SavedDataSelector = new SavedDataSelector();

            //Selectable dates
            InitializeMostRecent();
            InitializeDateRange();

            // selection commands
            CreateOKCommand();
            CreateCancelCommand();
            
            // grid loading command
            CreateGridLoaded();

            // get all samples 
            GetAllSamples();    // loads all samples into allSamples.

            // gets earliest and latest dates contained in the result set
            GetOldestAndNewestSampleCreationDates();    

            // the filtering variables 
            selectionStartDate = System.DateTime.Today;    // start with today
            selectionEndDate = System.DateTime.Today;
            GetFilteredSampleList(Convert.ToInt32(MostRecent));

            // Set last so the setters called above skip their refilter.
            initialized = true;

        }

        private void InitializeDateRange()
        {
            DateRangeSelectors = new ObservableCollection<string>();
            DateRangeSelectors.Add("Today");
            DateRangeSelectors.Add("Yesterday");
            DateRangeSelectors.Add("This week");
            DateRangeSelectors.Add("Last week");
            DateRangeSelectors.Add("Last 4 weeks");
            DateRangeSelectors.Add("This month");
            DateRangeSelectors.Add("Last month");
            DateRangeSelectors.Add("All dates");
            DateRangeSelectors.Add("Custom date range");

            DateRange = "Today";        // will be used to filter query if date radio button is checked
        }

        private void InitializeMostRecent()
        {
            MostRecentChecked = true;

            MostRecentSelectors = new ObservableCollection<String>();
            MostRecentSelectors.Add("10");
            MostRecentSelectors.Add("20");
            MostRecentSelectors.Add("50");

            MostRecent = "10";      // used to filter query if Most recent radio button is checked
        }

        /// <summary>
        /// Gather all samples from the RDBMS.
        /// </summary>
        private void GetAllSamples()
        {
            DataAccessor dc = new DataAccessor();
            allSamples = dc.LoadSamplesHeaderInfoOnly();
        }

        /// <summary>
        /// Get the oldest and newest creation dates of all samples.
        /// </summary>
        private void GetOldestAndNewestSampleCreationDates()
        {
            List<DateTime> tempList = GetDateRange();
            // GetDateRange always returns exactly two entries, oldest then newest; .Date drops the
            // time.
            OldestDate = tempList[0].Date;
            NewestDate = tempList[1].Date;
        }

        /// <summary>
        /// Maps the DateRange text to an inclusive start and end day. "Today", unknown text and
        /// empty text all leave both at today.
        /// </summary>
        public void UpdateStartEndDates()
        {
            DateTime selectorStartDate = DateTime.Today;
            DateTime selectorEndDate = DateTime.Today;

            switch (DateRange)
            {
                case "Yesterday":
                    selectorStartDate = DateTime.Today.Add(-TimeSpan.FromDays(1));
                    selectorEndDate = DateTime.Today.Add(-TimeSpan.FromDays(1));
                    break;

                case "This week":
                    // set selection  start date to last Sunday, end date to next Saturday
                    int dayofweek = (int)DateTime.Today.DayOfWeek - (int)DayOfWeek.Sunday;
                    // day of week for sunday = 0
                    // day of week for monday = 1 ...

                    selectorStartDate = DateTime.Today.Add(-TimeSpan.FromDays(dayofweek)); // last sunday
                    selectorEndDate = selectorStartDate.Add(TimeSpan.FromDays(6));  // next saturday

                    break;

                case "Last week":
                    // set selection  start date to last Sunday, end date to next Saturday
                    dayofweek = (int)DateTime.Today.DayOfWeek - (int)DayOfWeek.Sunday;
                    // day of week for sunday = 0
                    // day of week for monday = 1 ...

                    selectorStartDate = DateTime.Today.Add(-TimeSpan.FromDays(dayofweek)); // last sunday
                    // The previous Sunday-to-Saturday week. On a Sunday this is the 7 days ending
                    // yesterday.
                    selectorStartDate = selectorStartDate - TimeSpan.FromDays(7);   // last sunday
                    selectorEndDate = selectorStartDate.Add(TimeSpan.FromDays(6));  // next saturday
                    break;

                case "Last 4 weeks":
                    // set selection start date to last Sunday, end date to 3 weeks after, +6 days
                    dayofweek = (int)DateTime.Today.DayOfWeek - (int)DayOfWeek.Sunday;
                    // day of week for sunday = 0
                    // day of week for monday = 1 ...

                    selectorStartDate = DateTime.Today.Add(-TimeSpan.FromDays(dayofweek)); // last sunday
                    // Four full weeks before the current one, excluding it: start is this Sunday
                    // minus 28, and end is start plus 27, the Saturday before this Sunday.
                    selectorStartDate = selectorStartDate - TimeSpan.FromDays(28);   // last sunday
                    selectorEndDate = selectorStartDate.Add(TimeSpan.FromDays(27));  // next saturday
                    break;

                case "This month":
                    // set selection start date to first day of present month
                    // set selection end date to last day of month

                    int thisMonth = DateTime.Today.Month;

                    selectorStartDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);    // first day of this month

                    // December is handled apart because Month + 1 = 13 would make the DateTime
                    // constructor throw ArgumentOutOfRangeException.
                    if (thisMonth == 12)
                    {
                        // for december, the end date is the day before January 1st of next year
                        selectorEndDate = new DateTime(selectorStartDate.Year + 1, 1, 1) - TimeSpan.FromDays(1);
                    }
                    else
                    {
                        // Day 1 of the next month minus one day gives the last day, 28 to 31, leap
                        // years included.
                        selectorEndDate = new DateTime(selectorStartDate.Year, selectorStartDate.Month + 1, 1) - TimeSpan.FromDays(1);
                    }

                    break;

                case "Last month":
                    // set selection start date to first day of last month
                    // set selection end date to last day of last month

                    int lastMonth = DateTime.Today.Month;

                    selectorStartDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);    // first day of this month

                    // In January, Month - 1 would be 0 and invalid, so December of the previous
                    // year is used. December always has 31 days.
                    if (lastMonth == 1)
                    {
                        // set selection end date to last day of last month = last day of December of last year
                        // just set 31st, since its end of year

                        selectorStartDate = new DateTime(selectorStartDate.Year - 1, 12, 1);
                        selectorEndDate = new DateTime(selectorStartDate.Year, 12, 31);
                    }
                    else
                    {
                        selectorStartDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month - 1, 1);
                        // Month here is at most the current month, so Month + 1 never exceeds 12.
                        selectorEndDate = new DateTime(selectorStartDate.Year, selectorStartDate.Month + 1, 1) - TimeSpan.FromDays(1);
                    }
                    break;

                case "All dates":
                    // Computed once in the constructor. With no samples both ends are today, from
                    // DateTime.Now.
                    selectorStartDate = OldestDate;
                    selectorEndDate = NewestDate;
                    break;

                case "Custom date range":
                    // use custom date range radio button values

                    selectorStartDate = CustomStartDate;
                    selectorEndDate = CustomEndDate;
                    break;

                case "Today":
                    break;

                default:
                    break;
            }
            // compute  start min and max times
            selectionStartDate = selectorStartDate;
            selectionEndDate = selectorEndDate;
        }

        /// <summary>
        /// Get oldest and newest dates from the DB
        /// </summary>
        /// <returns>a list of oldest and newest dates</returns>
        public List<DateTime> GetDateRange()
        {
            List<DateTime> result = new List<DateTime>();

            // compute max and min dates from db query
            if (allSamples.Count > 0)
            {
                // Samples whose CreatedWhen equals DateTime.MinValue are ignored. At least one
                // sample must have a later time, or Min and Max throw InvalidOperationException on
                // the empty sequence.
                result.Add(allSamples.Where(x => x.CreatedWhen > DateTime.MinValue).Min(x => x.CreatedWhen));
                result.Add(allSamples.Where(x => x.CreatedWhen > DateTime.MinValue).Max(x => x.CreatedWhen));
           }
            else
            {
                // With an empty database both ends are now.
                result.Add(DateTime.Now);
                result.Add(DateTime.Now);
            }

            return result;
        }

        /// <summary>
        /// Called when a new filter set is applied by a changed date, range, most recent count or date range.
        /// </summary>
        public void GetFilteredSampleList()
        {
            var temp = FilterDates(allSamples);

            // create the selector item collection, so we can have a checkbox column in the grid
            FilteredSampleList = new ObservableCollection<SampleSelector>();
            foreach (Samplev1 item in temp)
            {
                FilteredSampleList.Add(new SampleSelector() { Selected = true, DbGuid = item.DbGuid, SelectorSample = item });
            }

            OnPropertyChanged("FilteredSampleList");
        }

        public void GetFilteredSampleList(int latest )
        {
            var temp = FilterLatest(allSamples, latest);

            // create the selector item collection, so we can have a checkbox column in the grid
            FilteredSampleList = new ObservableCollection<SampleSelector>();
            foreach (Samplev1 item in temp)
            {
                FilteredSampleList.Add(new SampleSelector() { Selected = true, DbGuid = item.DbGuid, SelectorSample = item });
            }

            OnPropertyChanged("FilteredSampleList");
        }

        public List<Samplev1> FilterLatest(List<Samplev1> smps, int latest)
        {
            // Sorted newest first and the first latest items are taken. Fewer samples give fewer
            // rows, and zero or a negative count gives none.
            List<Samplev1> temp = smps.OrderByDescending(o => o.CreatedWhen).ToList();
            List<Samplev1> result = new List<Samplev1>();

            for (int i = 0; i < latest; i++)
            {
                if (temp.Count > i)
                {
                    result.Add(temp[i]);
                }
            }
            return result;
        }

        public List<Samplev1> FilterDates(List<Samplev1> smps)
        {
            // Compares calendar days with both bounds inclusive, so any time on the end day still
            // matches.
            return allSamples.FindAll(x => (x.CreatedWhen.Date >= selectionStartDate.Date) && (x.CreatedWhen.Date <= selectionEndDate.Date)).ToList();
        }

        #endregion  Methods

        #region Commands

        #region OK
        /// <summary>
        /// OK button on form clicked
        /// </summary>
        public ICommand OKCommand { get; internal set; }

        /// <summary>
        /// Check it's OK to do this
        /// </summary>
        /// <param name="obj">not used</param>
        /// <returns>true if can execute</returns>
        private bool CanExecuteOKCommand(object obj)
        {
            return true;
        }

        /// <summary>
        /// Create the OK command
        /// </summary>
        private void CreateOKCommand()
        {
            OKCommand = new RelayCommand(OKCommandExecute, CanExecuteOKCommand);
        }

        /// <summary>
        /// Execute the OK command
        /// </summary>
        /// <param name="obj">not used</param>
        private void OKCommandExecute(Object obj)
        {
            // Set only by the GridLoaded command. Before that, OK closes the window without
            // filling SelectedSamples or saving.
            if (sfDataGrid != null)
            {
                var records = sfDataGrid.View.Records;
                SelectedSamples = new List<Samplev1>();
                foreach (RecordEntry recordEntry in records)
                {
                    SampleSelector testSelector = recordEntry.Data as SampleSelector;
                    if (testSelector.Selected)
                    {
                        SelectedSamples.Add(testSelector.SelectorSample);
                    }
                }

                // Save serializes sfDataGrid, so it must stay inside the null check.
                Save();


            }
            // return focus to main window
            CloseWindow(this, EventArgs.Empty);
        }
        #endregion command

        #region Cancel

        /// <summary>
        /// Cancel button on form clicked
        /// </summary>
        public ICommand CancelCommand { get; internal set; }

        /// <summary>
        /// Check it's OK to do this
        /// </summary>
        /// <param name="obj">not used</param>
        /// <returns>true if can execute</returns>
        private bool CanExecuteCancelCommand(object obj)
        {
            return true;
        }

        /// <summary>
        /// Create the Cancel command
        /// </summary>
        private void CreateCancelCommand()
        {
            CancelCommand = new RelayCommand(CancelCommandExecute, CanExecuteCancelCommand);
        }

        /// <summary>
        /// Execute the Cancel command
        /// </summary>
        /// <param name="obj">not used</param>
        private void CancelCommandExecute(Object obj)
        {
            CloseWindow(this, EventArgs.Empty);
        }
        #endregion command        
       
        #region Grid loaded
        /// <summary>
        /// Grid loaded because it has not been loaded previously
        /// </summary>
        public ICommand GridLoaded { get; internal set; }

        /// <summary>
        /// Check it's OK to do this
        /// </summary>
        /// <param name="obj">not used</param>
        /// <returns>true if can execute</returns>
        private bool CanExecuteGridLoaded(object obj)
        {
            return true;
        }

        /// <summary>
        /// Create the Grid loaded command
        /// </summary>
        private void CreateGridLoaded()
        {
            GridLoaded = new RelayCommand(GridLoadedExecute, CanExecuteGridLoaded);
        }

        /// <summary>
        /// Execute the Grid loaded command
        /// </summary>
        /// <param name="obj">SfDataGrid</param>
        private void GridLoadedExecute(Object obj)
        {
            DoGridLoaded(obj);
        }
        #endregion gridloaded command


        private SfDataGrid sfDataGrid;

        private void DoGridLoaded(Object obj)
        {
            // The grid passes itself as the command parameter; anything else leaves this null.
            sfDataGrid = obj as SfDataGrid;
            // Runs after the grid has loaded so the saved ticks land on rows already built.
            Restore();
        }

        #endregion commands

        #region save and restore

        // save variables so this window comes up the way user left it
        public void Restore()
        {
            // The setters below refilter and rebuild the list with every row ticked, so the saved
            // ticks must be applied last. They are matched by position, not DbGuid. They line up
            // only if the filter returns the same rows in the same order as at Save.
            if (SavedDataSelector.ContainsSavedData)
            {
                MostRecentChecked = SavedDataSelector.MostRecentChecked;
                MostRecent = SavedDataSelector.MostRecent;
                DateRangeChecked = SavedDataSelector.DateRangeChecked;
                DateRange = SavedDataSelector.DateRange;
                CustomDateRangeVisibility = SavedDataSelector.CustomDateRangeVisibility;
                CustomStartDate = SavedDataSelector.CustomStartDate;
                CustomEndDate = SavedDataSelector.CustomEndDate;

                for (int i = 0; i < FilteredSampleList.Count && i < SavedDataSelector.RowSelected.Count; i++)
                {
                    FilteredSampleList[i].Selected = SavedDataSelector.RowSelected[i];
                }
            }
        }

        public void Save()
        {
            SavedDataSelector.MostRecentChecked = MostRecentChecked;
            SavedDataSelector.MostRecent = MostRecent;
            SavedDataSelector.DateRangeChecked = DateRangeChecked;
            SavedDataSelector.DateRange = DateRange;
            // Makes the next Restore apply this state.
            SavedDataSelector.ContainsSavedData = true;
            SavedDataSelector.CustomDateRangeVisibility = CustomDateRangeVisibility;
            SavedDataSelector.CustomStartDate = CustomStartDate;
            SavedDataSelector.CustomEndDate = CustomEndDate;

            SavedDataSelector.RowSelected = new List<bool>();

            for (int i = 0; i < FilteredSampleList.Count; i++)
            {
                SavedDataSelector.RowSelected.Add(FilteredSampleList[i].Selected);
            }

            // A new stream on every save holds the grid state, filters included.
            SavedDataSelector.SfDataGrid = new MemoryStream();
            sfDataGrid.Serialize(SavedDataSelector.SfDataGrid, new SerializationOptions { SerializeFiltering = true });

        }


        #endregion save and restore

        #endregion Save and restore

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
