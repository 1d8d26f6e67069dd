/*
 * Gathers shared run-time state: the display processor, the operations executor, current
 * operations and device, result windows, acquisition and multi-sample settings, serial and TCP
 * output objects, and status text. Status, progress, recording-time, settings-menu and TCP text
 * properties raise PropertyChanged so bound views refresh; the rest are plain properties.
 * WeldMonitorStateStatic holds one instance in a static property so any code can reach it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.Ports;
using System.Net.Sockets;
using System.Windows;

namespace WeldMonitorCommonClasses.Model
{
    public class WeldMonitorState : INotifyPropertyChanged
    {

        public DataCollectionDisplayProcessor DataCollectionDisplayProcessor { get; set; }

        /// <summary>
        /// The Operations.Model.OperationsExecutor that runs the selected operations. This assembly
        /// cannot reference the one that defines it, so its members are bound at run time.
        /// </summary>
        public dynamic OperationsExecutor { get; set; }

        /// <summary>
        /// These start as fresh instances rather than null, so they can be used before anything
        /// assigns them.
        /// </summary>
        public AnalysisResults PreviousAnalysisResults { get; set; } = new AnalysisResults();
        public PluginEvents PluginEvents { get; set; } = new PluginEvents();
        public ObservableCollection<ViewModel.ConstantDisplayData> ConstantsDisplay { get; set; } = new ObservableCollection<ViewModel.ConstantDisplayData>();

        /// <summary>
        /// Data set that samples are saved under.
        /// </summary>
        public string DataSetName { get; set; } = "";

        public Device CurrentDevice { get; set; } = new Device();
        
        /// <summary>
        /// Each window reference is null until a window object is assigned to it.
        /// </summary>
        public Window ResultsWindow { get; set; } = null;
        public Window BinaryResultsWindow { get; set; } = null;
        public Window ConstantsWindow { get; set; } = null;
        public Window DisplayExecutionTimeWindow { get; set; } = null;
        
        /// <summary>
        /// A plain flag: setting it raises no notification.
        /// </summary>
        public bool IsDataAcquisitionInProgress { get; set; } = false;

        private string statusMessage = "";
        public string StatusMessage
        {
            get { return statusMessage; }
            set
            {
                statusMessage = value;
                OnPropertyChanged("StatusMessage");
            }
        }

        /// <summary>
        /// Both times are in seconds, held as doubles starting at 0, and each assignment notifies
        /// listeners.
        /// </summary>
        private double recordDurationInSeconds = 0;
        public double RecordDurationInSeconds
        {
            get { return recordDurationInSeconds; }
            set
            {
                recordDurationInSeconds = value;
                OnPropertyChanged("RecordDurationInSeconds");
            }
        }

        private double elapsedRecordingTimeInSeconds = 0;
        public double ElapsedRecordingTimeInSeconds
        {
            get { return elapsedRecordingTimeInSeconds; }
            set
            {
                elapsedRecordingTimeInSeconds = value;
                OnPropertyChanged("ElapsedRecordingTimeInSeconds");
            }
        }

        private string progressBarMessage = "";
        public string ProgressBarMessage
        {
            get { return progressBarMessage; }
            set
            {
                progressBarMessage = value;
                OnPropertyChanged("ProgressBarMessage");
            }
        }

        private bool settingsMenuIsEnabled = true;
        public bool SettingsMenuIsEnabled
        {
            get { return settingsMenuIsEnabled; }
            set
            {
                settingsMenuIsEnabled = value;
                OnPropertyChanged("SettingsMenuIsEnabled");
            }
        }

        /// <summary>
        /// Created once here; assigning a new SelectedOperations raises no notification, so
        /// bindings to the old object's properties keep watching the old object.
        /// </summary>
        public SelectedOperations CurrentOperations { get; set; } = new SelectedOperations();

        public bool IsDisplayExecutionTimeEnabled { get; set; } = false;

        public TabContents TabContents { get; set; } = new TabContents();

        /// <summary>
        /// The serial port and TCP output objects start null, and this class neither opens nor
        /// closes them.
        /// </summary>
        public SerialPort CurrentSerialPort { get; set; }



        /// <summary>
        /// Used to determine if this application is being called from a Windows service.
        /// </summary>
        public bool CalledFromService { get; set; } = false;
        /// <summary>
        /// Multi-sample settings default to off, one sample and an interval of 1; the uint type
        /// keeps both counts from being negative.
        /// </summary>
        public bool IsMultiSample { get; set; } = false;
        public uint NumberOfMultiSamples { get; set; } = 1;
        public uint MultiSampleDataPointInterval { get; set; } = 1;

        public TcpClient OutputTcpClient { get; set; }
        public NetworkStream OutputNetworkStream { get; set; }


        // TCP/IP
        private string tcpIpClientActiveText = "";
        public string TcpIpClientActiveText
        {
            get { return tcpIpClientActiveText; }
            set
            {
                tcpIpClientActiveText = value;
                OnPropertyChanged("TcpIpClientActiveText");
            }
        }


        
        public bool WeldDurationFromOperationParameter { get; set; } = false;
        public string WeldDurationParameterId { get; set; } = "";
        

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


    /// <summary>
    /// The static property has no initializer, so it is null until some code assigns the shared
    /// WeldMonitorState; nothing here synchronizes access from several threads.
    /// </summary>
    public static class WeldMonitorStateStatic
    {
        public static WeldMonitorState WeldMonitorState { get; set; }
    }
}
