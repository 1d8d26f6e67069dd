/*
 * Holds the shared runtime state of the data acquisition app: the settings, open windows, serial
 * and TCP connections and display text it uses. StatusMessage, RecordDurationInSeconds,
 * ElapsedRecordingTimeInSeconds, ProgressBarMessage, SettingsMenuIsEnabled and
 * TcpIpClientActiveText raise PropertyChanged through OnPropertyChanged when set, so bound views
 * refresh. The other properties are plain auto-properties, and changing them notifies nobody.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.Ports;
using System.Net.Sockets;
using System.Windows;
using WeldMonitorCommonClasses.Model;

namespace WeldMonitorDataAcquisition.Model
{
    public class WeldMonitorState : INotifyPropertyChanged
    {
        public DataCollectionDisplayProcessor dataCollectionDisplayProcessor { get; set; }

        private string statusMessage = "";
        public bool IsRecordingInProgress { get; set; }

        public string StatusMessage
        {
            get
            {
                return statusMessage;
            }
            set
            {
                statusMessage = value;
                // Raises the event on every assignment, even when the new value equals the old
                // one, and the string must match the property name for bindings to update.
                OnPropertyChanged("StatusMessage");
            }
        }

        private double recordDurationInSeconds = 0;
        public double RecordDurationInSeconds
        {
            get
            {
                return recordDurationInSeconds;
            }
            set
            {
                recordDurationInSeconds = value;
                OnPropertyChanged("RecordDurationInSeconds");
            }
        }
        /// <summary>
        /// Nothing here ties this value to RecordDurationInSeconds or keeps it within that
        /// duration.
        /// </summary>
        private double elapsedRecordingTimeInSeconds=0;
        public double ElapsedRecordingTimeInSeconds
        {
            get
            {
                return elapsedRecordingTimeInSeconds;
            }
            set
            {
                elapsedRecordingTimeInSeconds = value;
                OnPropertyChanged("ElapsedRecordingTimeInSeconds");
            }
        }
        private string progressBarMessage = "";
        public string ProgressBarMessage
        {
            get
            {
                return progressBarMessage;
            }
            set
            {
                progressBarMessage = value;
                OnPropertyChanged("ProgressBarMessage");
            }
        }

        private bool settingsMenuIsEnabled = true;
        public bool SettingsMenuIsEnabled
        {
            get
            {
                return settingsMenuIsEnabled;
            }
            set
            {
                settingsMenuIsEnabled = value;
                OnPropertyChanged("SettingsMenuIsEnabled");
            }
        }

        /// <summary>
        /// These window references start as null, so any reader must null-check before using them.
        /// </summary>
        public Window ResultsWindow { get; set; } = null;

        public Window BinaryResultsWindow { get; set; } = null;
        public Window ConstantsWindow { get; set; } = null;


        public bool PauseReading { get; set; }

        public SerialPort CurrentSerialPort { get; set; }

        public TcpClient OutputTcpClient { get; set; }

        public NetworkStream OutputNetworkStream { get; set; }

        /// <summary>
        /// Starts with a new instance, so it is non-null unless a caller assigns null.
        /// </summary>
        public SelectedOperations CurrentOperations { get; set; } = new SelectedOperations();

        private string tcpIpClientActiveText = "";
        public string TcpIpClientActiveText
        {
            get
            {
                return tcpIpClientActiveText;
            }
            set
            {
                tcpIpClientActiveText = value;
                OnPropertyChanged("TcpIpClientActiveText");
            }
        }

        /// <summary>
        /// The collection raises its own change events on add and remove, but replacing the whole
        /// collection through this setter raises nothing.
        /// </summary>
        public ObservableCollection<TabContentInfo> Items { get; set; } = new ObservableCollection<TabContentInfo>();
        public bool CalledFromService { get; set; } = false;

        public bool IsMultiSample { get; set; } = false;
        /// <summary>
        /// Both multi-sample values default to 1 and, being uint, can never be negative, though
        /// zero is still allowed.
        /// </summary>
        public uint NumberOfMultiSamples { get; set; } = 1;
        public uint MultiSampleDataPointInterval { get; set; } = 1;
        public bool WeldDurationFromInterface { get; set; } = false;
        public string WeldDurationParameterId { get; set; } = "";
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
