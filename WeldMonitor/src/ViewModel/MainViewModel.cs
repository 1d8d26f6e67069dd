/*
 * Builds the program at start-up in a fixed order: shared state, a database upgrade check, the
 * device layer, the operations executor and display processor, then the business logic wired to
 * the device layer's acquisition events, and last the remote-control services, which reach the
 * business logic through CommonMethods. The state and the device layer are also put in static
 * holders so other code gets the same instances. The window binds to the device-selection
 * properties and to commands whose can-execute tests read the shared state. Dispose stops the
 * services before disposing the device layer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using CommonMethodsLibrary;
using Operations.Model;
using WeldMonitorServiceLibrary.Model;
using System.Windows;
using System.Windows.Input;
using DataAcquisitionLayer.Model;
using WeldMonitor.Model;
using WeldMonitor.Properties;
using WeldMonitor.Views;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.ViewModel;
using WeldMonitorCommonClasses.Views;
using VisualOperationsEditor.Views;
using WeldMonitorDatabaseUpgrades;

namespace WeldMonitor.ViewModel
{
    /// <summary>
    /// The main window's view model: creates the program's parts at start and releases them on exit.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Setting this property later does not update WeldMonitorStateStatic, which keeps the
        /// instance assigned in the constructor.
        /// </summary>
        public WeldMonitorState WeldMonitorState { get; set; }

        /// <summary>
        /// Created by the field initializer before the constructor runs; its methods read the
        /// device layer through DataAcquisitionLayerStatic, so they work only after the constructor
        /// has assigned it.
        /// </summary>
        public WeldMonitorHardwareInterface WeldMonitorHardwareInterface { get; } = new WeldMonitorHardwareInterface();

        private readonly IDataAcquisitionLayer dataAcquisitionLayer;

        private readonly BusinessLogic businessLogic;

        private readonly CommonMethods commonMethods;

        /// <summary>
        /// Started in the constructor and stopped only by Dispose.
        /// </summary>
        private readonly Services services;

        public MainViewModel()
        {
            WeldMonitorState = new WeldMonitorState();
            // The static holder gives code with no reference to this view model the same state
            // instance.
            WeldMonitorStateStatic.WeldMonitorState = WeldMonitorState;

            // The version fields are filled by DatabaseRequiresUpgrade, so it runs before anything
            // else touches the database.
            var databaseUpgrades = new DatabaseUpgrades();
            if (databaseUpgrades.DatabaseRequiresUpgrade())
            {
                databaseUpgrades.UpgradeDatabase();
            }

            dataAcquisitionLayer = new DataAcquisitionLayer.Model.DataAcquisitionLayer();
            // Assigned before anything that uses the static holder is created or called.
            DataAcquisitionLayerStatic.DataAcquisitionLayer = dataAcquisitionLayer;
            // The device layer's change events become PropertyChanged for the bound properties
            // that read from it, so the device list and online label refresh without polling.
            dataAcquisitionLayer.DeviceNameListChanged += (s, e) => OnPropertyChanged("AvailableDeviceNames");
            dataAcquisitionLayer.DeviceOnlineStatusChanged += (s, e) => OnPropertyChanged("DeviceOnlineText");
            dataAcquisitionLayer.DataAcquisitionError += OnDataAcquisitionError;

            // SetSignal is the device layer's Signal method, so signals set by operations go
            // straight to the device.
            WeldMonitorState.OperationsExecutor = new OperationsExecutor
            {
                SetSignal = dataAcquisitionLayer.Signal,
                CalledFromService = WeldMonitorState.CalledFromService,
            };

            // The analysis adds a Graphs tab for its plots when it first runs.
            WeldMonitorState.DataCollectionDisplayProcessor = new DataCollectionDisplayProcessor();

            // UiContext is the synchronization context of the thread running this constructor; on
            // a thread without one it is null.
            businessLogic = new BusinessLogic
            {
                WeldMonitorState = WeldMonitorState,
                UiContext = SynchronizationContext.Current,
            };
            // Each acquisition event of the device layer is routed to its matching BusinessLogic
            // handler; these must be attached before acquisition can start.
            dataAcquisitionLayer.DataAcquisitionStarted += businessLogic.SampleDataAcquisitionStarted;
            dataAcquisitionLayer.HeaderReceived += businessLogic.SampleHeaderReceived;
            dataAcquisitionLayer.DataReceived += businessLogic.DataReceived;
            dataAcquisitionLayer.EndOfSample += businessLogic.EndOfSample;
            dataAcquisitionLayer.DataAcquisitionStopped += businessLogic.DataAcquisitionStopped;

            // The one CommonMethods instance is shared by the window's Start and Stop and by the
            // remote-control services.
            commonMethods = new CommonMethods(businessLogic);

            // The settings are read once here; later changes to them do not reach the running
            // services.
            services = new Services
            {
                CommonMethods = commonMethods,
                WebServicePort = Settings.Default.WebServicePort,
                WebServiceEnabled = Settings.Default.WebServiceEnabled,
                TcpIpServerPort = Settings.Default.TcpIpServerPort,
                TcpIpServerEnabled = Settings.Default.TcpIpServerEnabled,
                TcpIpClientAddress = Settings.Default.TcpIpClientAddress,
                TcpIpClientPort = Settings.Default.TcpIpClientPort,
                TcpIpClientEnabled = Settings.Default.TcpIpClientEnabled,
            };
            // Both calls return lists of error messages; they are merged into one warning box and
            // start-up goes on either way.
            var serviceErrors = services.Start();
            serviceErrors.AddRange(services.StartTcpIpClient());
            if (serviceErrors.Count > 0)
            {
                MessageBox.Show(string.Join(Environment.NewLine, serviceErrors), "Remote control", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // The can-execute tests keep Start and Stop exclusive: Start needs loaded operations
            // and no acquisition running, Stop needs one running.
            SetDeviceCommand = new RelayCommand(o => SetDevice(), o => !string.IsNullOrEmpty(SelectedDeviceName));
            StartCommand = new RelayCommand(o => Start(), o => WeldMonitorState.CurrentOperations.OperationsLoaded && !WeldMonitorState.IsDataAcquisitionInProgress);
            StopCommand = new RelayCommand(o => Stop(), o => WeldMonitorState.IsDataAcquisitionInProgress);
            OptionsCommand = new RelayCommand(o => OpenOptions(), o => true);
            // Each dialog is modal and owned by the main window, which is blocked until it closes.
            LoadSaveOperationsCommand = new RelayCommand(o => new LoadSaveOperations { Owner = Application.Current.MainWindow }.ShowDialog(), o => true);
            LoadOperationParametersCommand = new RelayCommand(o => new LoadOperationParameters { Owner = Application.Current.MainWindow }.ShowDialog(), o => true);
            VisualEditorCommand = new RelayCommand(o => new VisualEditorWindow { Owner = Application.Current.MainWindow }.ShowDialog(), o => true);
        }

        /// <summary>
        /// The devices found on the network, with "Other" last for a device given by address and port.
        /// </summary>
        public List<string> AvailableDeviceNames
        {
            get { return dataAcquisitionLayer.AvailableDeviceNames; }
        }

        private string selectedDeviceName = "";
        public string SelectedDeviceName
        {
            get { return selectedDeviceName; }
            set
            {
                selectedDeviceName = value;
                // IsOtherDevice is derived from the selected name, so it is raised with it.
                OnPropertyChanged("SelectedDeviceName");
                OnPropertyChanged("IsOtherDevice");
            }
        }

        public bool IsOtherDevice
        {
            // Example: choosing "Other" makes this true, and SetDevice then passes the typed
            // address and port.
            get { return SelectedDeviceName == "Other"; }
        }

        /// <summary>
        /// Passed to the device layer as typed text; nothing here parses or checks them.
        /// </summary>
        public string OtherDeviceIpAddress { get; set; } = "";
        public string OtherDeviceIpPort { get; set; } = "";

        public string DeviceOnlineText
        {
            get
            {
                // Example: id D1 online gives "D1 online"; an empty id gives "No device".
                if (string.IsNullOrEmpty(dataAcquisitionLayer.DeviceId))
                {
                    return "No device";
                }
                return dataAcquisitionLayer.DeviceId + (dataAcquisitionLayer.IsDeviceOnline ? " online" : " offline");
            }
        }

        public ICommand SetDeviceCommand { get; }
        public ICommand StartCommand { get; }
        public ICommand StopCommand { get; }
        public ICommand OptionsCommand { get; }
        public ICommand LoadSaveOperationsCommand { get; }
        public ICommand LoadOperationParametersCommand { get; }
        public ICommand VisualEditorCommand { get; }

        private void SetDevice()
        {
            // A failing SetDevice ends in the status message instead of escaping the command;
            // DeviceOnlineText is raised either way so the label shows the device layer's state.
            try
            {
                if (IsOtherDevice)
                {
                    dataAcquisitionLayer.SetDevice(SelectedDeviceName, OtherDeviceIpAddress, OtherDeviceIpPort);
                }
                else
                {
                    dataAcquisitionLayer.SetDevice(SelectedDeviceName);
                }
            }
            catch (Exception ex)
            {
                WeldMonitorState.StatusMessage = "Device not set: " + ex.Message;
            }
            OnPropertyChanged("DeviceOnlineText");
        }

        /// <summary>
        /// The same path as the remote StartOperationSequence: acquisition when the analysis reads
        /// data, else the analysis at once.
        /// </summary>
        private void Start()
        {
            // A false return leaves acquisition idle; only the status message changes.
            if (!commonMethods.StartOperationSequence())
            {
                WeldMonitorState.StatusMessage = "Not started: no operations loaded, or the device is not online";
            }
        }

        private void Stop()
        {
            commonMethods.StopOperationSequence();
        }

        private WeldMonitorOptionsViewModel optionsViewModel;

        private void OpenOptions()
        {
            // The dialog's view model comes from its XAML DataContext; it is given this view
            // model, whose SaveSettings its OK calls, and the saved flag is loaded before the
            // dialog shows.
            var options = new WeldMonitorOptions { Owner = Application.Current.MainWindow };
            optionsViewModel = (WeldMonitorOptionsViewModel)options.DataContext;
            optionsViewModel.MainViewModel = this;
            optionsViewModel.SignalWeldOutOfLimits = Settings.Default.SignalWeldOutOfLimits;
            options.ShowDialog();
        }

        /// <summary>
        /// Called by the options dialog's OK: keeps its values in the program's settings.
        /// </summary>
        public void SaveSettings()
        {
            // optionsViewModel is set only in OpenOptions, so this must follow it; Save writes the
            // user-scoped value to the user's configuration.
            Settings.Default.SignalWeldOutOfLimits = optionsViewModel.SignalWeldOutOfLimits;
            Settings.Default.Save();
        }

        private void OnDataAcquisitionError(object sender, EventArgs e)
        {
            // The event arguments are not read, so the message carries no detail of the error.
            WeldMonitorState.StatusMessage = "Data acquisition error";
        }

        /// <summary>
        /// The remote-control services stop first, so no command reaches the device layer after it
        /// is disposed.
        /// </summary>
        public void Dispose()
        {
            services.StopTcpIpClient();
            services.Stop();
            dataAcquisitionLayer.Dispose();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Nothing is raised when no view has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
