/*
 * Lists the reference limits available for monitoring and lets the user pick one. The list is
 * filled by a DataAccessor query that returns only identifying data. On OK, the chosen entry's Id
 * is used for a second query that loads the full limits into RefLimits, then CloseWindow is raised
 * so the caller can read the result. The constructor loads the list first and only then creates
 * the OK command. Dump writes a set of limits out as CSV rows, one per point.
 */
using System;
using System.Windows.Input;
using System.ComponentModel; // needed for property changed interface
using System.Collections.ObjectModel;
using System.Windows;
using System.IO;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.Model.DataAccess;
using SciChart.Charting.Model.DataSeries;

namespace WeldMonitorCommonClasses.ViewModel
{
    public class LoadReferenceLimitsOriginalViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Data access runs during construction, and nothing here catches its errors, so an
        /// exception from the query propagates out of the constructor.
        /// </summary>
        public LoadReferenceLimitsOriginalViewModel()
        {
            LoadReferenceLimits();
            CreateOKButtonClick();
        }

        /// <summary>
        /// Created inline so that LoadReferenceLimits can add to it from the constructor. Adding
        /// items notifies through the collection itself, while assigning a new collection raises
        /// ReferenceLimitsList.
        /// </summary>
        private ObservableCollection<ReferenceLimits> referenceLimitsList = new ObservableCollection<ReferenceLimits>();

        public ObservableCollection<ReferenceLimits> ReferenceLimitsList
        {
            get { return referenceLimitsList; }
            set
            {
                referenceLimitsList = value;
                OnPropertyChanged("ReferenceLimitsList");
            }
        }

        private ReferenceLimits selectedReferenceLimit;

        /// <summary>
        /// Set by the view's selection. OKButton_Click reads only its Id, because list entries
        /// carry identifiers only; the full limits are fetched separately.
        /// </summary>
        public ReferenceLimits SelectedReferenceLimit
        {
            get { return selectedReferenceLimit; }
            set
            {
                selectedReferenceLimit = value;
                OnPropertyChanged("SelectedReferenceLimit");
            }
        }

        /// <summary>
        /// Load reference limits, to display them
        /// </summary>
        public void LoadReferenceLimits()
        {
            DataAccessor dc = new DataAccessor();
            // Appends to the existing collection rather than replacing it, so calling this again
            // adds the same entries a second time.
            foreach (ReferenceLimits rfl in dc.GetReferenceLimitsIDOnlyForMonitoring())
            {
                ReferenceLimitsList.Add(rfl);
            }
        }

        #region OKButtonClick

        /// <summary>
        /// OK Button on form clicked
        /// </summary>
        public ICommand OKButtonClick { get; internal set; }

        /// <summary>
        /// Check it's OK to do this
        /// </summary>
        /// <param name="obj">not used</param>
        /// <returns>true if can execute</returns>
        private bool CanExecuteOKButtonClick(object obj)
        {
            // Always true, so the button is never disabled; an empty selection is handled inside
            // OKButton_Click instead.
            return true;
        }

        /// <summary>
        /// Create the OKButton command
        /// </summary>
        private void CreateOKButtonClick()
        {
            OKButtonClick = new RelayCommand(OKButtonClickExecute, CanExecuteOKButtonClick);
        }

        /// <summary>
        /// Execute the OK button command
        /// </summary>
        /// <param name="obj">Not used</param>
        private void OKButtonClickExecute(Object obj)
        {
            OKButton_Click();
        }
        #endregion

        /// <summary>
        /// The selected reference limits
        /// </summary>
        public ReferenceLimits RefLimits { get; set; }

        // event to return ReferenceLimits object to caller
        public event EventHandler CloseWindow;

        /// <summary>
        /// OK button click confirms selection and closes dialog.
        /// </summary>
        private void OKButton_Click()
        {
            if (selectedReferenceLimit != null)
            {
                DataAccessor dc = new DataAccessor();

                // The second query returns the complete limits for the chosen Id, and that is the
                // value the caller reads after CloseWindow.
                RefLimits = dc.GetReferenceLimits(selectedReferenceLimit.Id);
            }
            else
            {
                // With nothing selected, RefLimits keeps its earlier value (null on a new
                // instance), and the window still closes after the warning.
                MessageBox.Show("No reference limits selected", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // Raised on both paths, so RefLimits is the only way the caller can tell whether a
            // selection was made.
            CloseWindow(this, EventArgs.Empty);
        }

        /// <summary>
        /// Dumps reference limits to csv file.
        /// </summary>
        /// <param name="rl">values to dump</param>
        public void Dump(ReferenceLimits rl)
        {
            // Replaces any existing file at this fixed path on each call; the using block disposes
            // the writer, which flushes the rows.
            using (StreamWriter sw = new StreamWriter("C:\\ProgramData\\EVRARIA Photonics\\WeldMonitor\\ReadingReferenceLimits.csv"))
            {
                sw.WriteLine("Channel, Upper Limit Time, Upper Limit Value, Lower Limit Time, Lower Limit Value");
                // Writes one row per upper-limit point for each channel. For example, 2 channels
                // with 3 points each give 6 rows after the header. The lower-limit values are read
                // at the same index i.
                for (int chan = 0; chan < rl.RefList.Count; chan++)
                {
                    for (int i = 0; i < rl.RefList[chan].UpperProcessLimit.Count; i++)
                    {
                        sw.Write(chan.ToString() + ",");
                        sw.Write(rl.RefList[chan].UpperProcessLimit.XValues[i].ToString() + ",");
                        sw.Write(rl.RefList[chan].UpperProcessLimit.YValues[i].ToString() + ",");
                        sw.Write(rl.RefList[chan].LowerProcessLimit.XValues[i].ToString() + ",");
                        sw.Write(rl.RefList[chan].LowerProcessLimit.YValues[i].ToString());
                        sw.WriteLine();
                    }
                }
            }
        }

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

        #region Helper class

        /// <summary>
        /// Helper class for ref limits display in combo
        /// </summary>
        public class ReferenceLimitsDisplayData
        {
            /// <summary>
            /// ID and Description start as empty text rather than null.
            /// </summary>
            public String ID { get; set; } = "";
            public String Description { get; set; } = "";
            public Item Item { get; set; }
            public Weldment Weldment { get; set; }
            public Device Device { get; set; }
            public Int32 NumberOfChannels { get; set; }
            public float WeldDuration { get; set; }
        }
        #endregion
    }
}
