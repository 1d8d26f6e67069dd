/*
 * Holds the WaveformPropertyValue rows shown in a property/value grid. Replacing the whole
 * collection raises PropertyChanged so bindings switch to the new instance, while edits inside it
 * are reported by ObservableCollection itself.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

using WeldMonitorCommonClasses.Model;


namespace WeldMonitorCommonClasses.ViewModel
{
    public class PropertyValueDataGridViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<WaveformPropertyValue> waveformPropertyValues = new ObservableCollection<WaveformPropertyValue>();
        public ObservableCollection<WaveformPropertyValue> WaveformPropertyValues
        {
            get { return waveformPropertyValues; }
            set
            {
                waveformPropertyValues = value;
                OnPropertyChanged("WaveformPropertyValues");
            }
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // The handler is copied locally so a concurrent unsubscribe between the check and the
            // call cannot null it.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public PropertyValueDataGridViewModel()
        {
        }

        #endregion INotifyPropertyChanged implementation
    }
}
