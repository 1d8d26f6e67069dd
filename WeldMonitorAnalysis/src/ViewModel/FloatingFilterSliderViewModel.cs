/*
 * Groups one FilterSliderViewModel with two visibility settings for a floating filter panel. One
 * setting is for filtering all channels and the other for filtering each channel, and both start
 * Hidden. The visibility and slider setters raise PropertyChanged on every assignment, with no
 * equality check. Dispose disposes the slider model it holds, which clears that model's callbacks,
 * and then releases it.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace WeldMonitorAnalysis.ViewModel
{
    public class FloatingFilterSliderViewModel : INotifyPropertyChanged,IDisposable
    {
        /// <summary>
        /// The slider model is created here, so FilterSliderVM is non-null until disposal or until
        /// null is assigned.
        /// </summary>
        private FilterSliderViewModel filterSliderVM = new FilterSliderViewModel();
        public FilterSliderViewModel FilterSliderVM
        {
            get
            {
                return filterSliderVM;
            }
            set
            {
                // The previous instance is not disposed here. Dispose reaches only the instance
                // held when it runs.
                filterSliderVM = value;
                OnPropertyChanged("FilterSliderVM");
            }
        }

        /// <summary>
        /// Filter all visibility
        /// </summary>
        Visibility filterAllVisibility = Visibility.Hidden;
        public Visibility FilterAllVisibility
        {
            get
            {
                return filterAllVisibility;
            }
            set
            {
                filterAllVisibility = value;
                OnPropertyChanged("FilterAllVisibility");
            }
        }

        /// <summary>
        /// Filter per channel visibility
        /// </summary>

        Visibility filterEachVisibility = Visibility.Hidden;
        public Visibility FilterEachVisibility
        {
            get
            {
                return filterEachVisibility;
            }
            set
            {
                filterEachVisibility = value;
                OnPropertyChanged("FilterEachVisibility");
            }
        }

        private bool disposed = false;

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
                    // The null-conditional call covers the case where null was assigned through
                    // FilterSliderVM.
                    filterSliderVM?.Dispose();
                    filterSliderVM = null;
                    PropertyChanged = null;
                    disposed = true;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }


    }
}
