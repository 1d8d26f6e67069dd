/*
 * Fills a bindable list of monitoring reference limits (identifying data only, loaded through
 * DataAccessor) during construction. The current choice is exposed both as an object and as an
 * index, and each setter raises PropertyChanged on every assignment, even an unchanged value.
 * There is no command or close event, and nothing here assigns RefLimits.
 */
using System;
using System.ComponentModel; // needed for property changed interface
using System.Collections.ObjectModel;
using System.Windows;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.Model.DataAccess;


namespace WeldMonitorCommonClasses.ViewModel
{
    public class LoadReferenceLimitsViewModel  : INotifyPropertyChanged
    {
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

        public ReferenceLimits SelectedReferenceLimit
        {
            get { return selectedReferenceLimit; }
            set
            {
                // Stored separately from SelectedIndex; neither setter updates the other, so the
                // two can disagree if only one is bound.
                selectedReferenceLimit = value;
                OnPropertyChanged("SelectedReferenceLimit");
            }
        }

        private int selectedIndex;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                OnPropertyChanged("SelectedIndex");
            }
        }



        public LoadReferenceLimitsViewModel()
        {
            LoadReferenceLimits();

            // The starting index is fixed at 5 after loading, whatever number of entries the list
            // received.
            SelectedIndex = 5;
        
        }

        /// <summary>
        /// Load reference limits, to display them
        /// </summary>
        public void LoadReferenceLimits()
        {
            DataAccessor dc = new DataAccessor();
            // Each item is appended to the existing collection, so bound views are notified per
            // item, and calling the method again duplicates the entries.
            foreach (var rfl in dc.GetReferenceLimitsIDOnlyForMonitoring())
            {
                ReferenceLimitsList.Add(rfl);
            }
        }



        /// <summary>
        /// The selected reference limits
        /// </summary>
        public ReferenceLimits RefLimits { get; set; }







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
