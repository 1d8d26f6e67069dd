/*
 * Sits between the GUI and the hardware: it builds the hardware interface, the discovered-device
 * list, the online checker and the controller file transfer, and re-raises hardware events with
 * itself as sender. SetDevice fills the selected Device, subscribes to its PropertyChanged and
 * probes it; when IsOnline changes, DALPropertyChangedHandler mirrors it into IsDeviceOnline,
 * stops or restarts discovery and, when online, loads probe channel names from the controller's
 * dictionary file. StartDataAcquisition stops discovery and online checking, because they would
 * use the controller at the same time, and StopDataAcquisition restarts both. A flag makes
 * repeated start or stop calls do nothing.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using WeldMonitorCommonClasses.Model;
using WeldMonitorDataAcquisition.Model.DataAcquisition;

namespace WeldMonitorDataAcquisition.Model
{
    // Only add things to this class that are required by the GUI
    public class DataAcquisitionLayer : IDataAcquisitionLayer, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Mirror of the selected Device's IsOnline, written only by DALPropertyChangedHandler and
        /// SetDevice paths; notifies only on change.
        /// </summary>
        public bool IsDeviceOnline
        {
            get { return isDeviceOnline; }
            set
            {
                if (isDeviceOnline != value)
                {
                    isDeviceOnline = value;
                    OnPropertyChanged("IsDeviceOnline");
                }
            }
        } private bool isDeviceOnline = false;
        private bool disposed = false;
        /// <summary>
        /// Makes StartDataAcquisition and StopDataAcquisition do nothing when called twice in a
        /// row, so event handlers are never attached or detached twice.
        /// </summary>
        private bool dataAcquisitionStarted = false;

        public event EventHandler DeviceOnlineStatusChanged;
        public event EventHandler DataAcquisitionStarted;
        public event EventHandler HeaderReceived;
        public event EventHandler DataReceived;
        public event EventHandler EndOfSample;
        public event EventHandler DataAcquisitionStopped;
        public event EventHandler DataAcquisitionError;

        public List<string> AvailableDataAcquisitionChannelNames { get; set; }
        private object DeviceLockObject = new object();

        public AvailableDevices AllAvailableDevices { get; set; }

        /// <summary>
        /// Rebuilt from AllAvailableDevices on every read; the setter discards its value.
        /// </summary>
        public List<string> AvailableDeviceNames
        {
            get { return AllAvailableDevices.GetDeviceNames(); }
            set{ }
        }

        private ControllerFileTransfer ControllerFileTransfer;
        
        public object DataAcquisitionParameters { get; set; }

        /// <summary>
        /// True between StartDeviceNameListChangedCheck and StopDeviceNameListChangedCheck; while
        /// set, the device going online does not stop discovery.
        /// </summary>
        private bool inGetDataOptions = false;

        /// <summary>
        /// The hardware interface is created first because the online checker is handed it;
        /// ZeroConfDevicesChanged is attached before InitializeConnectedDevices runs.
        /// </summary>
        public DataAcquisitionLayer()
        {
            WeldMonitorHardwareInterface = new WeldMonitorHardwareInterface();

            AllAvailableDevices = new AvailableDevices();
            AllAvailableDevices.ZeroConfDevicesChanged += ZeroConfDevicesChanged;
            AllAvailableDevices.InitializeConnectedDevices();

            DeviceOnlineChecker = new DeviceOnlineChecker
            {
                WeldMonitorHardwareInterface = WeldMonitorHardwareInterface,
                AllAvailableDevices = AllAvailableDevices,
            };

            DeviceOnlineChecker.StartCheckDeviceOffline();

            // Created without a CurrentDevice; DALPropertyChangedHandler assigns the selected
            // Device when it goes online.
            this.ControllerFileTransfer = new ControllerFileTransfer();
        }

        public DeviceOnlineChecker DeviceOnlineChecker { get; set; }
        public WeldMonitorHardwareInterface WeldMonitorHardwareInterface { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes a second call a no-op; background discovery, online checking and
        /// file transfer are stopped before the device is closed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                AllAvailableDevices.Stop();

                DeviceOnlineChecker.Stop();

                this.ControllerFileTransfer.Stop();

                WeldMonitorHardwareInterface.Device.Close();

            }

            disposed = true;
        }

        /// <summary>
        /// The probe definition is set and sent only when DataAcquisitionParameters is a
        /// ProbeDefinition; otherwise acquisition starts without sending one. Handlers are attached
        /// before the hardware starts so events raised at start reach the GUI.
        /// </summary>
        public void StartDataAcquisition()
        {
            if (!dataAcquisitionStarted)
            {
                // We have to stop the device online checking thread, it will conflict with the data acquisition which
                // is already accessing the controller.

                DeviceOnlineChecker.Stop();
                AllAvailableDevices.Stop();

                // Now connect to the controller and send it the probe definition
                if(DataAcquisitionParameters is ProbeDefinition)
                {
                    SetProbeDef(DataAcquisitionParameters as ProbeDefinition);
                    SendProbeDef();
                }

                WeldMonitorHardwareInterface.DataAcquisitionStarted += DataAcquisitionStartedHandler;
                WeldMonitorHardwareInterface.HeaderReceived += HeaderReceived1;
                WeldMonitorHardwareInterface.DataReceived += DataReceived1;
                WeldMonitorHardwareInterface.EndOfSample += EndOfSample1;
                WeldMonitorHardwareInterface.DataAcquisitionStopped += DataAcquisitionStopped1;
                WeldMonitorHardwareInterface.DataAcquisitionErrorEvent += DataAcquisitionError1;

                WeldMonitorHardwareInterface.StartDataAcquisition();

                dataAcquisitionStarted = true;
            }
        }

        /// <summary>
        /// Detaches the same method groups attached in StartDataAcquisition, so subscriptions do
        /// not pile up over repeated start/stop cycles.
        /// </summary>
        public void StopDataAcquisition()
        {
            if (dataAcquisitionStarted)
            {
                WeldMonitorHardwareInterface.StopDataAcquisition();

                WeldMonitorHardwareInterface.DataAcquisitionStarted -= DataAcquisitionStartedHandler;
                WeldMonitorHardwareInterface.HeaderReceived -= HeaderReceived1;
                WeldMonitorHardwareInterface.DataReceived -= DataReceived1;
                WeldMonitorHardwareInterface.EndOfSample -= EndOfSample1;
                WeldMonitorHardwareInterface.DataAcquisitionStopped -= DataAcquisitionStopped1;
                WeldMonitorHardwareInterface.DataAcquisitionErrorEvent -= DataAcquisitionError1;

                // Go back to checking for devices being added or removed when aqusition stops
                AllAvailableDevices.Start();

                DeviceOnlineChecker.StartCheckDeviceOffline();

                dataAcquisitionStarted = false;
            }
        }

        /// <summary>
        /// Creates the file transfer on demand, bound to the current device, and connects it if
        /// needed before storing the definition.
        /// </summary>
        public void SetProbeDef(ProbeDefinition probeDefinition)
        {
            if (this.ControllerFileTransfer == null)
            {
                this.ControllerFileTransfer = new ControllerFileTransfer
                {
                    CurrentDevice = WeldMonitorHardwareInterface.Device,
                };
            }
            if (!this.ControllerFileTransfer.Connected)
            {
                this.ControllerFileTransfer.Start();
            }

            this.ControllerFileTransfer.SetProbeDefinition(probeDefinition);
        }

        /// <summary>
        /// Same lazy creation and connect as SetProbeDef, then sends the stored definition; returns
        /// true whatever the outcome.
        /// </summary>
        public bool SendProbeDef()
        {
            if (this.ControllerFileTransfer == null)
            {
                this.ControllerFileTransfer = new ControllerFileTransfer
                {
                    CurrentDevice = WeldMonitorHardwareInterface.Device,
                };
            }
            if (!this.ControllerFileTransfer.Connected)
            {
                this.ControllerFileTransfer.Start();
            }

            this.ControllerFileTransfer.SendFileToController();

            return true;
        }

        /// <summary>
        /// Skips the creation and connect steps, so it relies on ControllerFileTransfer already
        /// existing.
        /// </summary>
        public void SendNextProbeDef(float weldDuration)
        {
            this.ControllerFileTransfer.SendNextFileToController(weldDuration);
        }

        public void StartDeviceNameListChangedCheck()
        {
            inGetDataOptions = true;
            AllAvailableDevices.Start();
        }

        /// <summary>
        /// Discovery is stopped only when a device is online, so it keeps searching while the
        /// selected device is unreachable.
        /// </summary>
        public void StopDeviceNameListChangedCheck()
        {
            if (IsDeviceOnline)
            {
                AllAvailableDevices.Stop();
            }
            inGetDataOptions = false;
        }


        /// <summary>
        /// Offline gives an empty list; if the transfer cannot connect, the previous list is kept.
        /// The lock guards replacing the list.
        /// </summary>
        private void GetAllProbeNames()
        {
            if (IsDeviceOnline)
            {
                if (this.ControllerFileTransfer == null)
                {
                    this.ControllerFileTransfer = new ControllerFileTransfer
                    {
                        CurrentDevice = WeldMonitorHardwareInterface.Device,
                    };
                }
                if (!this.ControllerFileTransfer.Connected)
                {
                    this.ControllerFileTransfer.Start();
                }
                if (this.ControllerFileTransfer.Connected)
                {
                    lock (DeviceLockObject)
                    {
                        AvailableDataAcquisitionChannelNames = FindProbeChannels();
                    }
                }
            }
            else
            {
                AvailableDataAcquisitionChannelNames = new List<string>();
            }
        }

        /// <summary>
        /// Example line {NAME: Probe A, PROBE: ENABLE}: split on commas, the first chunk yields
        /// name "Probe A"; the second yields " ENABLE}" after the colon, the brace becomes a space
        /// and trimming gives "ENABLE", so "Probe A" is added. The NAME chunk must come before the
        /// PROBE chunk, as name is reset for each line.
        /// </summary>
        private List<string> FindProbeChannels()
        {
            List<string> probeChannelNames = new List<string>();

            // Called before the file is read; if no file exists at the path, an empty list is
            // returned.
            this.ControllerFileTransfer.GetDictionary();
            string path = LocalFolder + LocalDictionaryFilename;
            if (File.Exists(path))
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    string line = "";
                    while (!sr.EndOfStream)
                    {
                        line = sr.ReadLine();
                        if (line.Contains("PROBE"))
                        {
                            string name = "";
                            string probeChannel = "";
                            string[] chunks = line.Split(',');
                            foreach (string chunk in chunks)
                            {
                                if (chunk.Contains("NAME"))
                                {
                                    name = chunk.Split(':')[1].Trim();
                                }
                                if (chunk.Contains("PROBE"))
                                {
                                    probeChannel = chunk.Split(':')[1].Replace('}', ' ').Trim();
                                    if (probeChannel == "ENABLE")
                                    {
                                        probeChannelNames.Add(name);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return probeChannelNames;
        }

        /// <summary>
        /// Ends with a backslash so plain concatenation with the file name forms the full path.
        /// </summary>
        const string LocalFolder = @"C:\ProgramData\EVRARIA Photonics\WeldMonitor\";
        const string LocalDictionaryFilename = "dictionary.txt";

        /// <summary>
        /// Does nothing when there is no signal interface or it is not connected.
        /// </summary>
        public void Signal(bool onOff)
        {
            if (onOff)
            {
                if (WeldMonitorHardwareInterface.WeldMonitorSignalInterface != null)
                {
                    if (WeldMonitorHardwareInterface.WeldMonitorSignalInterface.IsConnected)
                    {
                        WeldMonitorHardwareInterface.WeldMonitorSignalInterface.SignalOn();
                    }
                }
            }
            else
            {
                if (WeldMonitorHardwareInterface.WeldMonitorSignalInterface != null)
                {
                    if (WeldMonitorHardwareInterface.WeldMonitorSignalInterface.IsConnected)
                    {
                        WeldMonitorHardwareInterface.WeldMonitorSignalInterface.SignalOff();
                    }
                }
            }
        }

        public void SetDevice(string deviceId)
        {
            // Removing before adding leaves exactly one subscription however often SetDevice is
            // called.
            WeldMonitorHardwareInterface.Device.PropertyChanged -= DALPropertyChangedHandler;
            WeldMonitorHardwareInterface.Device.PropertyChanged += DALPropertyChangedHandler;

            // An empty id stops the transfer, clears the channel list and forces the device
            // offline, which through the handler restarts discovery. Passing the current id does
            // nothing beyond resubscribing.
            if (string.IsNullOrEmpty(deviceId))
            {
                ControllerFileTransfer.Stop();
                AvailableDataAcquisitionChannelNames = new List<string>();

                WeldMonitorHardwareInterface.Device.Id = "";
                WeldMonitorHardwareInterface.Device.IsOnline = false;
            }
            else if (deviceId != WeldMonitorHardwareInterface.Device.Id)
            {
                WeldMonitorHardwareInterface.Device.Id = deviceId;

                AllAvailableDevices.GetDeviceInfo(WeldMonitorHardwareInterface.Device);

                // CheckDeviceOnline raises PropertyChanged on the same call, so IsDeviceOnline is
                // already updated when tested below.
                WeldMonitorHardwareInterface.Device.CheckDeviceOnline();

                if(!IsDeviceOnline)
                {
                    AllAvailableDevices.Start();
                }
            }
        }

        /// <summary>
        /// For a manually entered address: fixed id "Other", no Bonjour, then one probe; only the
        /// data address and port are replaced.
        /// </summary>
        public void SetDevice(string deviceId, string ipAddress, string ipPort)
        {
            WeldMonitorHardwareInterface.Device.PropertyChanged -= DALPropertyChangedHandler;
            WeldMonitorHardwareInterface.Device.PropertyChanged += DALPropertyChangedHandler;

            WeldMonitorHardwareInterface.Device.Id = "Other";
            WeldMonitorHardwareInterface.Device.IpAddressString = ipAddress;
            WeldMonitorHardwareInterface.Device.IpPortString = ipPort;
            WeldMonitorHardwareInterface.Device.SupportsBonjour = false;
            WeldMonitorHardwareInterface.Device.ManuallyEntered = true;

            WeldMonitorHardwareInterface.Device.CheckDeviceOnline();
        }

        /// <summary>
        /// Reacts only to IsOnline. Online: stops discovery unless the options check is running,
        /// rebinds the file transfer and reloads channel names. Offline: restarts discovery.
        /// DeviceOnlineStatusChanged is raised in both cases.
        /// </summary>
        private void DALPropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "IsOnline")
            {
                IsDeviceOnline = WeldMonitorHardwareInterface.Device.IsOnline;

                if (IsDeviceOnline)
                {
                    if (!inGetDataOptions)
                    {
                        AllAvailableDevices.Stop();
                    }
                    if (ControllerFileTransfer.CurrentDevice != WeldMonitorHardwareInterface.Device)
                    {
                        ControllerFileTransfer.CurrentDevice = WeldMonitorHardwareInterface.Device;
                    }
                    GetAllProbeNames();
                }
                else
                {
                    AllAvailableDevices.Start();
                }
                if (DeviceOnlineStatusChanged != null)
                {
                    DeviceOnlineStatusChanged(this, EventArgs.Empty);
                }
            }
        }


        /// <summary>
        /// Forwarders re-raise each hardware event with this layer as sender; this one passes
        /// EventArgs.Empty, the others pass the original arguments on.
        /// </summary>
        private void DataAcquisitionStartedHandler(object sender, EventArgs e)
        {
            if (DataAcquisitionStarted != null)
                DataAcquisitionStarted(this, EventArgs.Empty);
        }

        private void HeaderReceived1(object sender, EventArgs e)
        {
            if (HeaderReceived != null)
                HeaderReceived(this, e);
        }

        private void DataReceived1(object sender, EventArgs e)
        {
            if (DataReceived != null)
                DataReceived(this, e);
        }

        private void EndOfSample1(object sender, EventArgs e)
        {
            if (EndOfSample != null)
                EndOfSample(this, e);
        }

        private void DataAcquisitionStopped1(object sender, EventArgs e)
        {
            if (DataAcquisitionStopped != null)
                DataAcquisitionStopped(this, e);
        }

        private void DataAcquisitionError1(object sender, EventArgs e)
        {
            if (DataAcquisitionError != null)
                DataAcquisitionError(this, e);
        }

        public event EventHandler DeviceNameListChanged;
        /// <summary>
        /// Forwards discovery changes so the GUI can re-read AvailableDeviceNames.
        /// </summary>
        private void ZeroConfDevicesChanged(object sender, EventArgs e)
        {
            if (DeviceNameListChanged != null)
            {
                DeviceNameListChanged(this, e);
            }
        }

        // The NotifyPropertyChanged interface
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the delegate locally so a listener removed between test and call cannot cause a
        /// null invocation.
        /// </summary>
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
