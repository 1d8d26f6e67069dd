/*
 * Holds the ReferenceLimits a save dialog works on. Each assignment raises PropertyChanged so
 * bound views show the new limits.
 */
using System.ComponentModel;
using WeldMonitorCommonClasses.Model;

namespace WeldMonitorCommonClasses.ViewModel
{
    /// <summary>
    /// Base of the save-reference-limits dialog view models: the limits to be saved.
    /// </summary>
    public class SaveReferenceLimitsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Null until a caller assigns limits.
        /// </summary>
        private ReferenceLimits refLimits;
        public ReferenceLimits RefLimits
        {
            get { return refLimits; }
            set
            {
                refLimits = value;
                OnPropertyChanged("RefLimits");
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
