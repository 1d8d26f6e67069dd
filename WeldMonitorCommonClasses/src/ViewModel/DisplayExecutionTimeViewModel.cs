using System.ComponentModel;

namespace WeldMonitorCommonClasses.ViewModel
{
    /// <summary>
    /// Text of the execution time window, e.g. "0.123 sec", set after each run of the operations.
    /// </summary>
    public class DisplayExecutionTimeViewModel : INotifyPropertyChanged
    {
        private string message = "";
        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                OnPropertyChanged("Message");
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
