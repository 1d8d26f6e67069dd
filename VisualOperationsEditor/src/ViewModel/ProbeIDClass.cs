/*
 * A bindable channel id row whose setter raises PropertyChanged, so an edited cell reaches the
 * channel list the options dialog saves.
 */
using System.ComponentModel;

namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// One channel id in the channel list of the data acquisition options.
    /// </summary>
    public class ProbeIDClass : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts empty, so a newly added row saves an empty id unless edited.
        /// </summary>
        private string probeID = "";
        public string ProbeID
        {
            get { return probeID; }
            set
            {
                probeID = value;
                OnPropertyChanged("ProbeID");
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
