/*
 * Holds one filter value (a frequency) with Minimum and Maximum bounds for a bound slider, and
 * raises PropertyChanged for each of them. Assigning FilterValue first calls the RedoFilter and
 * RedoChannelFilter callbacks and then notifies the view. SetFilterValue changes the value and
 * notifies without calling them. Dispose drops both callbacks and all PropertyChanged subscribers.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;

namespace WeldMonitorAnalysis.ViewModel
{
    public class FilterSliderViewModel : INotifyPropertyChanged,IDisposable, WeldMonitorCommonClasses.ViewModel.IFilterValueProvider
    {
        private double filterValue = 1;
        private bool disposed = false;

        double maximum = 5;
        double minimum = 0;

        public double FilterValue
        {
            get
            {
                return filterValue;
            }
            set
            {
                // Assigning the current value again does nothing, so it neither re-runs the filter
                // callbacks nor notifies.
                if (filterValue != value)
                {
                    filterValue = value;
                    // The callbacks run before the notification, and each one reads the updated
                    // value.
                    FilterChanged();
                    OnPropertyChanged("FilterValue");
                }
            }
        }

        /// <summary>
        /// This lets other code move the slider to a frequency without triggering a recomputation
        /// through RedoFilter or RedoChannelFilter.
        /// </summary>
        public void SetFilterValue(double frequency)
        {
            if (filterValue != frequency)
            {
                filterValue = frequency;
                OnPropertyChanged("FilterValue");
            }
        }

        /// <summary>
        /// The delegates are excluded from XML serialization. The public ChannelName field is not
        /// excluded.
        /// </summary>
        [XmlIgnore]
        public delegateRedoPlot RedoFilter { get; set; }
        [XmlIgnore]
        public delegateRedoChannelFilter RedoChannelFilter { get; set; }
        public string ChannelName;
        public delegate void delegateRedoPlot(double frequency);
        public delegate void delegateRedoChannelFilter(double frequency,string channelName);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    RedoFilter = null;
                    RedoChannelFilter = null;
                    PropertyChanged = null;
                    disposed = true;
                }
            }
        }

        private void FilterChanged()
        {

            // Either, both or neither callback may be set. Each set one runs in this order.
            if (RedoFilter != null)
            {
                RedoFilter(FilterValue);
            }

   
            if (RedoChannelFilter != null)
            {
                // ChannelName is passed as it stands, and is null if it was never assigned.
                RedoChannelFilter(FilterValue,ChannelName);
            }
        }

        public double Maximum
        {
            get
            {
                return maximum;
            }
            // Neither this setter nor the Minimum setter checks FilterValue against the bounds.
            set
            {
                if (maximum != value)
                {
                    maximum = value;
                    OnPropertyChanged("Maximum");
                }
            }
        }

        public double Minimum
        {
            get
            {
                return minimum;
            }
            set
            {
                if (minimum != value)
                {
                    minimum = value;
                    OnPropertyChanged("Minimum");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the handler to a local means an unsubscribe between the check and the call
            // cannot leave it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }


    }
}
