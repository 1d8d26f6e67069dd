/*
 * Lets the user pick waveforms either as the N most recent or by a named or custom date range, and
 * remembers the choice in a SavedDataSelector. InitializeWaveforms must run first: it opens a
 * DataAccessor, builds the user-defined property columns and the selector lists, starts a
 * background task that loads every waveform header into memory, and shows the latest N. The
 * filters query the database through da until allWaveformsAvailable turns true, and then work on
 * the in-memory list instead. The mode and range setters refilter as they change and hand their
 * results to the base class's SetFilteredWaveformList. Save and SaveSettings write the state back,
 * and assigning SavedDataSelector restores it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using WeldMonitorCommonClasses.Model;
using Syncfusion.UI.Xaml.Grid;
using WeldMonitorCommonClasses.Model.DataAccess;
using System.Windows;

namespace WeldMonitorCommonClasses.ViewModel
{
    public class WaveformSelectorViewModel : WaveformSelectorGridViewModel
    {
        /// <summary>
        /// Assigning a selector restores its saved settings at once, so set it after
        /// InitializeWaveforms has filled the list whose selections it reapplies.
        /// </summary>
        public SavedDataSelector SavedDataSelector
        {
            get { return savedDataSelector; }
            set { savedDataSelector = value; RestoreSettings(); }
        }

        /// <summary>
        /// da serves the queries made on the calling thread, while da1 is opened and closed inside
        /// the background load, so that load uses its own accessor.
        /// </summary>
        private DataAccessor da;
        private DataAccessor da1;

        private SavedDataSelector savedDataSelector;

        /// <summary>
        /// Defaults: most-recent mode on with 10 rows, date-range mode off, and the pickers hidden.
        /// </summary>
        private bool mostRecentSelected = true;
        private string mostRecent = "10";
        private bool dateRangeSelected = false;
        private string dateRange = "";
        private Visibility customDateRangeVisibility = Visibility.Hidden;
        private DateTime customStartDate = new DateTime();
        private DateTime customEndDate = new DateTime();

        private DateTime selectionStartDate;
        private DateTime selectionEndDate;
        private DateTime OldestDate;
        private DateTime NewestDate;

        /// <summary>
        /// Holds every waveform header, filled by the background task; the filters read it only
        /// when allWaveformsAvailable is true.
        /// </summary>
        private List<DataVector> allWaveforms;

        protected List<WaveformProperty> waveformPropertyDefinitions;

        /// <summary>
        /// Set by the background task once allWaveforms is complete; from then on the filters read
        /// memory instead of the database.
        /// </summary>
        private bool allWaveformsAvailable = false;

        public bool MostRecentSelected
        {
            get => mostRecentSelected;
            // Turning the mode on reloads the latest N rows; turning it off loads nothing and
            // leaves the current list.
            set
            {
                if (mostRecentSelected != value)
                {
                    mostRecentSelected = value;
                    if (mostRecentSelected == true )
                    {
                        // mostRecent holds one of the selector strings, for example "10", which is
                        // converted here to 10.
                        GetFilteredWaveformList(Convert.ToInt32(mostRecent));
                    }
                    OnPropertyChanged("MostRecentSelected");
                }
            }
        }

        public ObservableCollection<string> MostRecentSelectors { get; set; }

        public string MostRecent
        {
            get => mostRecent;
            // A new count reloads the rows only while most-recent mode is on.
            set
            {
                if (mostRecent != value)
                {
                    mostRecent = value;
                    if (MostRecentSelected == true)
                    {
                        GetFilteredWaveformList(Convert.ToInt32(mostRecent));
                    }
                    OnPropertyChanged("MostRecent");
                }
            }
        }

        public bool DateRangeSelected
        {
            get => dateRangeSelected;
            set
            {
                if (dateRangeSelected != value)
                {
                    dateRangeSelected = value;
                    // The range is recomputed from DateRange before filtering, so the rows match
                    // the range shown.
                    if (dateRangeSelected == true)
                    {
                        UpdateStartEndDates();
                        GetFilteredWaveformList();
                    }
                    OnPropertyChanged("DateRangeSelected");
                }
            }
        }

        public ObservableCollection<string> DateRangeSelectors { get; set; }

        public string DateRange
        {
            get => dateRange;
            set
            {
                if (dateRange != value)
                {
                    dateRange = value;
                    // Choosing the custom entry shows the pickers seeded with the current
                    // selection. Because they equal selectionStartDate and selectionEndDate, their
                    // setters do not refilter and the rows stay as they are.
                    if (dateRange == "Custom date range")
                    {
                        CustomDateRangeVisibility = Visibility.Visible;
                        CustomStartDate = selectionStartDate;
                        CustomEndDate = selectionEndDate;
                    }
                    else
                    {
                        // Any named range recomputes the dates and refilters by date, without
                        // checking DateRangeSelected.
                        CustomDateRangeVisibility = Visibility.Hidden;
                        UpdateStartEndDates();
                        GetFilteredWaveformList();
                    }
                    OnPropertyChanged("DateRange");
                }
            }
        }

        public Visibility CustomDateRangeVisibility
        {
            get => customDateRangeVisibility;
            set
            {
                customDateRangeVisibility = value;
                OnPropertyChanged("CustomDateRangeVisibility");
            }
        }

        public DateTime CustomStartDate
        {
            get => customStartDate;
            set
            {
                // Only the date part counts: a value on the same day is ignored, and the time is
                // dropped before storing.
                if (customStartDate.Date != value.Date)
                {
                    customStartDate = value.Date;
                    // The rows are refiltered by date only when the new day differs from the
                    // current selection start.
                    if (customStartDate.Date != selectionStartDate.Date)
                    {
                        selectionStartDate = customStartDate;
                        GetFilteredWaveformList();
                    }
                    OnPropertyChanged("CustomStartDate");
                }
            }
        }

        public DateTime CustomEndDate
        {
            get => customEndDate;
            set
            {
                // customEndDate is always stored as a date, so comparing it with value.Date
                // matches the start setter's check.
                if (customEndDate != value.Date)
                {
                    customEndDate = value.Date;
                    if (customEndDate.Date != selectionEndDate.Date)
                    {
                        selectionEndDate = customEndDate;
                        GetFilteredWaveformList();
                    }
                    OnPropertyChanged("CustomEndDate");
                }
            }
        }

        public List<DataVector> SelectedWaveforms { get; set; } = new List<DataVector>();

        /// <summary>
        /// Must run before the filters, because it sets da, the property definitions, the columns
        /// and the selector lists. A null or empty name opens the default database.
        /// </summary>
        public void InitializeWaveforms(string dbFileName = null)
        {
            if (String.IsNullOrEmpty(dbFileName))
            {
                da = new DataAccessor();
            }
            else
            {
                da = new DataAccessor(dbFileName);
            }

            // The columns are built from the same definitions used to pad each waveform, so column
            // i and value i refer to one definition.
            waveformPropertyDefinitions = da.GetWaveformPropertyDefinitions();
            AddUserDefinedPropertyColumns();

            // On a first call, setting DateRange to "Today" in InitializeDateRange already runs a
            // date filter; the latest-N load at the end replaces those rows.
            InitializeMostRecent();
            InitializeDateRange();
            

                // The full header list loads in the background with its own accessor, which is
                // opened and closed inside the task. The flag is set only after padding, so the
                // filters switch to memory only once the list is padded.
                Task.Factory.StartNew(() =>
                {
                    if (String.IsNullOrEmpty(dbFileName))
                    {
                        da1 = new DataAccessor();
                    }
                    else
                    {
                        da1 = new DataAccessor(dbFileName);
                    }

                    GetAllWaveforms();
                    allWaveformsAvailable = true;
                    da1.CloseDatabaseConnection();
                });
           
            // Reads allWaveformsAvailable at this moment; while the load is still running, the
            // bounds come from the database.
            GetOldestAndNewestWaveformCreationDates();

            // Both selection dates start at today; the pickers and named ranges replace them
            // later.
            selectionStartDate = DateTime.Today;
            selectionEndDate = DateTime.Today;

            // Starting from an empty collection means no earlier selector is carried into the
            // first merge, so every row begins unselected.
            ProgramFilteredWaveformList = new ObservableCollection<WaveformSelector>();
            GetFilteredWaveformList(Convert.ToInt32(mostRecent));
        }

        public void AddUserDefinedPropertyColumns()
        {
            // Example: definitions Operator and Batch give two columns, headed with those names
            // and mapped to UserDefinedProperties[0].PropertyValue and [1].PropertyValue under
            // SelectorWaveform.
            UserDefinedPropertyColumns = new List<GridTextColumn>();
            for (int i = 0; i < waveformPropertyDefinitions.Count; i++)
            {
                GridTextColumn property = new GridTextColumn();
                property.HeaderText = waveformPropertyDefinitions[i].DisplayName;
                property.MappingName = "SelectorWaveform.UserDefinedProperties[" + i.ToString() + "].PropertyValue";
                property.UseBindingValue = true;
                UserDefinedPropertyColumns.Add(property);
            }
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
            // The lists are made after the view has bound, so the view is told of them.
            OnPropertyChanged("DateRangeSelectors");

            // Setting the property runs its setter, so "Today" computes today's bounds and loads
            // that day's rows.
            DateRange = "Today";
        }

        private void InitializeMostRecent()
        {
            // The field already defaults to true, so on a first call this does nothing; only a
            // call made while it is false loads the latest rows.
            MostRecentSelected = true;

            MostRecentSelectors = new ObservableCollection<string>();
            MostRecentSelectors.Add("10");
            MostRecentSelectors.Add("20");
            MostRecentSelectors.Add("50");
            OnPropertyChanged("MostRecentSelectors");
            MostRecent = "10";
            // Unchanged from its default, so the setter raised nothing; the list's selection
            // follows it only now.
            OnPropertyChanged("MostRecent");
        }

        private void GetAllWaveforms()
        {
            // Runs on the background task with da1, overwrites allWaveforms and pads it before the
            // flag is set.
            allWaveforms = da1.LoadWaveformsHeaderInfoOnly(waveformPropertyDefinitions);
            AddMissingWaveformProperties(allWaveforms);
        }

        /// <summary>
        /// Pads each waveform with an empty value for every definition it lacks, matched by
        /// DisplayName, at that definition's position, so grid column i binds to definition i's
        /// value. Only waveforms with fewer values than definitions are checked. Example:
        /// definitions A, B, C and a waveform holding only C gets A and B with "" before it.
        /// </summary>
        private void AddMissingWaveformProperties(List<DataVector> waveforms)
        {
            foreach (DataVector w in waveforms)
            {
                if (w.UserDefinedProperties.Count < waveformPropertyDefinitions.Count)
                {
                    foreach (WaveformProperty wp in waveformPropertyDefinitions)
                    {
                        if (w.UserDefinedProperties.Exists(x => x.DisplayName == wp.DisplayName) == false)
                        {
                            WaveformPropertyValue wpv = new WaveformPropertyValue();
                            wpv.DisplayName = wp.DisplayName;
                            wpv.PropertyValue = "";
                            // Definitions are walked in order, so, provided the existing values
                            // follow definition order, every earlier definition is already in
                            // place when definition k is inserted at index k.
                            w.UserDefinedProperties.Insert(waveformPropertyDefinitions.IndexOf(wp), wpv);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills OldestDate and NewestDate, which the "All dates" range uses; both are cut to the
        /// date.
        /// </summary>
        private void GetOldestAndNewestWaveformCreationDates()
        {
            List<DateTime?> dateRange;

            if (allWaveformsAvailable)
            {
                dateRange = GetDateRange();
            }
            else
            {
                dateRange = da.GetDateRangeAllWaveforms();
            }
            // Index 0 is the oldest and index 1 the newest, and both entries must hold a value.
            OldestDate = dateRange[0].Value.Date;
            NewestDate = dateRange[1].Value.Date;
        }

        /// <summary>
        /// Turns the DateRange string into inclusive day bounds in selectionStartDate and
        /// selectionEndDate. A string that matches no case leaves both at today.
        /// </summary>
        public void UpdateStartEndDates()
        {
            DateTime startDate = DateTime.Today;
            DateTime endDate = DateTime.Today;

            switch (DateRange)
            {
                case "Today" :
                    startDate = DateTime.Today;
                    endDate = DateTime.Today;
                    break;
                case "Yesterday":
                    startDate = DateTime.Today - TimeSpan.FromDays(1);
                    endDate = DateTime.Today - TimeSpan.FromDays(1);
                    break;
                case "This week":
                    {
                        var dayOfWeek = DateTime.Today.DayOfWeek;
                        // DayOfWeek counts Sunday as 0, so weeks run Sunday to Saturday: on a
                        // Wednesday the offset is 3 and the range runs from Sunday to the coming
                        // Saturday.
                        int offset = (int)dayOfWeek - 0;
                        startDate = DateTime.Today - TimeSpan.FromDays(offset);
                        endDate = startDate + TimeSpan.FromDays(6);
                    }
                    break;
                case "Last week":
                    {
                        var dayOfWeek = DateTime.Today.DayOfWeek;
                        int offset = (int)dayOfWeek - 0;
                        // Covers the week that starts one week before this week's Sunday, ending
                        // on the Saturday just before it.
                        startDate = DateTime.Today - TimeSpan.FromDays(offset) - TimeSpan.FromDays(7);
                        endDate = startDate + TimeSpan.FromDays(6);
                    }
              
                   break;
                case "Last 4 weeks":
                    {
                        var dayOfWeek = DateTime.Today.DayOfWeek;
                        int offset = (int)dayOfWeek - 0;
                        // Starts 28 days before this week's Sunday and ends 27 days later, on the
                        // Saturday before this week, so the current week is left out.
                        startDate = DateTime.Today - TimeSpan.FromDays(offset) - TimeSpan.FromDays(28);
                        endDate = startDate + TimeSpan.FromDays(27);
                    }
                    break;
                case "This month" :
                    {
                        int month = DateTime.Today.Month;

                        startDate =new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                        // There is no month 13, so in December the end is the day before January 1
                        // of next year.
                        if (month == 12)
                        {
                            endDate = new DateTime(startDate.Year + 1, 1, 1) - TimeSpan.FromDays(1);
                        }
                        else
                        {
                            endDate = new DateTime(startDate.Year, startDate.Month + 1, 1) - TimeSpan.FromDays(1);
                        }                       
                    }
                    
                    break;
                case "Last month":
                    {
                        int month = DateTime.Today.Month;

                        startDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                        // In January the previous month is December of last year. Otherwise the
                        // range runs from the first of the previous month to the day before the
                        // first of this month.
                        if (month == 1)
                        {
                            startDate = new DateTime(startDate.Year - 1, 12, 1);
                            endDate = new DateTime(startDate.Year, 12, 31);
                        }
                        else
                        {
                            startDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month - 1, 1);
                            endDate = new DateTime(startDate.Year, startDate.Month + 1, 1) - TimeSpan.FromDays(1);
                        }
                    }
                    
                    break;
                case "All dates":
                    // Uses the bounds found in GetOldestAndNewestWaveformCreationDates.
                    startDate = OldestDate;
                    endDate = NewestDate;
                    break;
                case "Custom date range" :
                    startDate = CustomStartDate;
                    endDate = CustomEndDate;
                    break;
            }
            selectionStartDate = startDate;
            selectionEndDate = endDate;
        }

        /// <summary>
        /// Takes the earliest and latest CreatedWhen from the in-memory list, skipping entries that
        /// are null or DateTime.MinValue, since neither compares greater than MinValue. An empty
        /// list gives now for both, so the result always has two entries.
        /// </summary>
        public List<DateTime?> GetDateRange()
        {
            List<DateTime?> dateRange = new List<DateTime?>();
            if (allWaveforms.Count > 0)
            {
                dateRange.Add( allWaveforms.Where(x => x.CreatedWhen > DateTime.MinValue).Min(x => x.CreatedWhen));
                dateRange.Add(allWaveforms.Where(x => x.CreatedWhen > DateTime.MinValue).Max(x => x.CreatedWhen));
            }
            else
            {
                dateRange.Add (DateTime.Now);
                dateRange.Add(DateTime.Now);
            }
            return dateRange;
        }

        public void GetFilteredWaveformList()
        {
            List<DataVector> filteredWaveforms = FilterDates();
            SetFilteredWaveformList(filteredWaveforms);
        }

        public void GetFilteredWaveformList(int latest)
        {
            List<DataVector> filteredWaveforms = FilterLatest(latest);
            SetFilteredWaveformList(filteredWaveforms);
        }

        public List<DataVector> FilterLatest(int latest)
        {
            List<DataVector> filteredWaveforms;

            if (allWaveformsAvailable)
            {
                // Clamps the count so GetRange stays in bounds: asking for 50 with 12 loaded
                // returns all 12, newest first.
                if (allWaveforms.Count < latest)
                {
                    latest = allWaveforms.Count;
                }
                filteredWaveforms = allWaveforms.OrderByDescending(o => o.CreatedWhen).ToList().GetRange(0,latest);
            }
            else
            {
                // Rows from the database are padded the same way as the in-memory list, so the
                // grid columns line up for both sources.
                filteredWaveforms = da.GetLatestWaveformsHeaderInfoOnly(waveformPropertyDefinitions,latest);
                AddMissingWaveformProperties(filteredWaveforms);
            }
           return filteredWaveforms;
        }

        public List<DataVector> FilterDates()
        {
            List<DataVector> filteredWaveforms = new List<DataVector>();

            if (allWaveformsAvailable)
            {
                // Both bounds are inclusive whole days compared on CreatedWhen's date, so every
                // row needs a CreatedWhen value.
                filteredWaveforms = allWaveforms.FindAll(x => x.CreatedWhen.Value.Date >= selectionStartDate.Date && x.CreatedWhen.Value.Date <= selectionEndDate.Date).ToList();
            }
            else
            {
                filteredWaveforms = da.GetWaveformsByDateHeaderInfoOnly(waveformPropertyDefinitions, selectionStartDate.Date, selectionEndDate.Date);
                AddMissingWaveformProperties(filteredWaveforms);
            }
            return filteredWaveforms;

        }

        /// <summary>
        /// Collects the ticked rows into SelectedWaveforms, then stores the filter settings and the
        /// selected guids.
        /// </summary>
        public void Save()
        {
            SelectedWaveforms = new List<DataVector>();

            foreach (var waveform in ProgramFilteredWaveformList)
            {
                if (waveform.Selected)
                    SelectedWaveforms.Add(waveform.SelectorWaveform);
            }

            SaveSettings();
        }

        public void RestoreSettings()
        {
            // Without saved data nothing changes. The settings go through the setters, so each one
            // may reload the rows, and the selection is reapplied by DbGuid only after the last
            // reload, to the rows that remain.
            if (SavedDataSelector.ContainsSavedData == true)
            {
                MostRecentSelected = SavedDataSelector.MostRecentChecked;
                MostRecent = SavedDataSelector.MostRecent;
                DateRangeSelected = SavedDataSelector.DateRangeChecked;
                DateRange = SavedDataSelector.DateRange;
                CustomDateRangeVisibility = SavedDataSelector.CustomDateRangeVisibility;
                // DateRange has already seeded the pickers from the current selection; these lines
                // restore the saved days and refilter if they differ.
                CustomStartDate = SavedDataSelector.CustomStartDate;
                CustomEndDate = SavedDataSelector.CustomEndDate;

                for (int i = 0; i < ProgramFilteredWaveformList.Count; i++)
                {
                    // Every row is cleared first, so only guids saved earlier end up ticked; saved
                    // guids no longer in the list are ignored.
                    ProgramFilteredWaveformList[i].Selected = false;
                    if (SavedDataSelector.SelectedWaveformGuids.Contains(ProgramFilteredWaveformList[i].SelectorWaveform.DbGuid)) 
                    {
                        ProgramFilteredWaveformList[i].Selected = true;
                    }
                }
            }
        }

        public void SaveSettings()
        {
            SavedDataSelector.MostRecentChecked = MostRecentSelected;
            SavedDataSelector.MostRecent = MostRecent;
            SavedDataSelector.DateRangeChecked = DateRangeSelected;
            SavedDataSelector.DateRange = DateRange;
            SavedDataSelector.ContainsSavedData = true;
            SavedDataSelector.CustomDateRangeVisibility = CustomDateRangeVisibility;
            SavedDataSelector.CustomStartDate = CustomStartDate;
            SavedDataSelector.CustomEndDate = CustomEndDate;

            // A fresh list replaces the saved guids, so only rows ticked in the current list are
            // kept.
            SavedDataSelector.SelectedWaveformGuids = new List<Guid>();
            for (int i = 0; i < ProgramFilteredWaveformList.Count; i++)
            {
                if (ProgramFilteredWaveformList[i].Selected )
                {
                    SavedDataSelector.SelectedWaveformGuids.Add(ProgramFilteredWaveformList[i].SelectorWaveform.DbGuid);
                }
            }
        }

        /// <summary>
        /// Replaces the rows with exactly the given waveforms, all ticked, in the order of the
        /// guids. Guids that match nothing are skipped; if none match, the list stays empty and
        /// both modes keep their state.
        /// </summary>
        public void SetSelectedWaveforms( List<Guid> selected)
        {
            ProgramFilteredWaveformList = new ObservableCollection<WaveformSelector>();
            List<DataVector> waveforms = new List<DataVector>();

            foreach (var g in selected)
            {
                DataVector dv;
                if (allWaveformsAvailable)
                {
                    dv = allWaveforms.FirstOrDefault(x => x.DbGuid == g);
                }
                else
                {
                     dv = da.GetSingleWaveformHeaderInfoOnly(g);
                }
                
                // The database lookup gives an empty DataVector when no row has this guid.
                if (dv != null && dv.DbGuid == g)
                    waveforms.Add(dv);
            }
            if (waveforms.Count > 0)
            {
                AddMissingWaveformProperties(waveforms);

                foreach (var waveform in waveforms)
                {
                    ProgramFilteredWaveformList.Add(new WaveformSelector { Selected = true, SelectorWaveform = waveform });
                }

                // Switching both modes off marks the list as an explicit selection; the setters
                // load nothing when set to false.
                MostRecentSelected = false;
                DateRangeSelected = false;
            }

        }



    }
}
