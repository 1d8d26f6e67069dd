/*
 * Owns the selected acquisition device and two background helpers, zero-conf polling that lists
 * announced devices and an online checker, which the constructor starts. StartDataAcquisition
 * stops both helpers, forwards the device's and a new DataAcquisitionBusinessLogic's events
 * through this class's own events, hands the business logic's ring buffer and reset event to the
 * device and then starts reading; StopDataAcquisition undoes this and restarts the helpers.
 * SetDevice picks a device by its announced id or by an explicit address and port. An id not yet
 * announced is kept in DeviceId and retried by OnDeviceNameListChanged when the device list
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace DataAcquisitionLayer.Model
{
    public class DataAcquisitionLayer : IDataAcquisitionLayer, IDisposable
    {
        /// <summary>
        /// Null while no device is selected; IsDeviceOnline and
        /// AvailableDataAcquisitionChannelNames then report offline and an empty list.
        /// </summary>
        private IHardwareInterface device;
        private DataAcquisitionBusinessLogic dataAcquisitionBusinessLogic;
        private EVRARIAZeroConfDevices evrariaZeroConfDevices;
        private DeviceOnlineChecker deviceOnlineChecker;

        /// <summary>
        /// True only after SetDevice has built a device, so a non-empty DeviceId with this false
        /// marks an id still waiting to be announced.
        /// </summary>
        private bool deviceInfoSet { get; set; } = false;
        public string DeviceId { get; set; } = "";

        public bool IsDeviceOnline
        {
            get
            {
                if (device != null)
                {
                    return device.IsOnline;
                }
                else
                {
                    return false;
                }
            }
        }
        public List<string> AvailableDataAcquisitionChannelNames
        {
            get
            {
                if (device != null)
                {
                    return device.AvailableChannelNames;
                }
                else
                {
                    return new List<string>();
                }
            }
            // The setter discards its value; the list always comes from the device.
            set { }
        }

        /// <summary>
        /// Both accessors need a selected device; CommonMethods sets this only after IsDeviceOnline
        /// is true.
        /// </summary>
        public DataAcquisitionParameters DataAcquisitionParameters
        {
            get { return device.DataAcquisitionParameters; }
            set {
                device.DataAcquisitionParameters = value;
            }
        }

        /// <summary>
        /// The handlers below re-raise each event with the original sender, so subscribers see the
        /// device or business logic that raised it.
        /// </summary>
        public event EventHandler DeviceOnlineStatusChanged;
        private void OnDeviceOnlineStatusChanged(object sender, EventArgs e)
        {
            DeviceOnlineStatusChanged?.Invoke(sender, e);
        }


        public event EventHandler DataAcquisitionStarted;
        private void OnDataAcquisitionStarted(object sender, EventArgs e)
        {
            DataAcquisitionStarted?.Invoke(sender, e);
        }

        public event EventHandler HeaderReceived;
        private void OnHeaderReceived(object sender, EventArgs e)
        {
            HeaderReceived?.Invoke(sender, e);
        }

        public event EventHandler DataReceived;
        private void OnDataReceived(object sender, EventArgs e)
        {
            DataReceived?.Invoke(sender, e);
        }

        public event EventHandler EndOfSample;
        private void OnEndOfSample(object sender, EventArgs e)
        {
            EndOfSample?.Invoke(sender, e);
        }

        public event EventHandler DataAcquisitionStopped;
        private void OnDataAcquisitionStopped(object sender, EventArgs e)
        {
            DataAcquisitionStopped?.Invoke(sender, e);
        }

        public event EventHandler DataAcquisitionError;
        private void OnDataAcquisitionError(object sender, EventArgs e)
        {
            DataAcquisitionError?.Invoke(sender, e);
        }


        public void StartDataAcquisition()
        {
            

            // Without a selected, online device this returns without starting anything and raises
            // no event.
            if (device == null || !device.IsOnline)
            {
                return;
            }

            // Stop checking for devices to go online and off-line
            deviceOnlineChecker.StopDeviceOnlineChecking();
            evrariaZeroConfDevices.StopZeroConfPolling();

            // The device is initialized and its signal interface connected before any handler is
            // attached or reading begins.
            device.InitializeDataAcquisition();
            device.ConnectSignalInterface();

            device.DataAcquisitionError += OnDataAcquisitionError;

            // Each start builds a new business logic object whose events are forwarded through
            // this layer's events.
            dataAcquisitionBusinessLogic = new DataAcquisitionBusinessLogic();
            dataAcquisitionBusinessLogic.DataReceived += OnDataReceived;
            dataAcquisitionBusinessLogic.DataAcquisitionStarted += OnDataAcquisitionStarted;
            dataAcquisitionBusinessLogic.HeaderReceived += OnHeaderReceived;
            dataAcquisitionBusinessLogic.EndOfSample += OnEndOfSample;
            dataAcquisitionBusinessLogic.DataAcquisitionStopped += OnDataAcquisitionStopped;
            dataAcquisitionBusinessLogic.DataAcquisitionErrorEvent += OnDataAcquisitionError;

            dataAcquisitionBusinessLogic.Start();

            // The device writes into the business logic's ring buffer and signals its reset event;
            // StartReadData comes last so reading begins only after both are handed over.
            device.RingBuffer = dataAcquisitionBusinessLogic.RingBuffer;
            device.ResetEvent = dataAcquisitionBusinessLogic.ResetEvent;
            device.StartReadData();
        }

        public void StopDataAcquisition()
        {
            if (device == null)
            {
                return;
            }

            device.StopReadData();
            device.DisconnectSignalInterface();

            // The null check covers a stop with no earlier start.
            dataAcquisitionBusinessLogic?.Stop();

            // Start checking for devices to go online and off-line
            deviceOnlineChecker.StartDeviceOnlineChecking();
            evrariaZeroConfDevices.StartZeroConfPolling();
        }

        public void Signal(bool onOff)
        {
            device?.Signal(onOff);
        }

        public void SetDevice(string deviceId)
        {
            // With no zero-conf helper or no announcement for this id, the lookup yields null and
            // the id is kept as pending.
            var deviceInfo = evrariaZeroConfDevices?.GetDeviceInfo(deviceId);
            if (deviceInfo == null)
            {
                // Not announced (yet): the earlier device goes, and OnDeviceNameListChanged sets
                // this one once it is announced.
                ClearDevice();
                DeviceId = deviceId;
            }
            else
            {
                if (device != null)
                {
                    // The outgoing device is marked offline before it is replaced.
                    device.IsOnline = false;
                }

                try
                {
                    // Parsing the announced address and port strings can throw; the catch below
                    // clears the device and rethrows, and CommonMethods turns that into false.
                    device = new Controller
                    {
                        IpAddress = IPAddress.Parse(deviceInfo.IpAddressString),
                        DataAcquisitionPort = Convert.ToInt32(deviceInfo.IpPortString),
                        MessagePort = Convert.ToInt32(deviceInfo.MessageIpPort),
                        ZeroConfInfo = deviceInfo
                    };
                    // The handler is attached before CheckIsOnline so the first status change is
                    // already forwarded.
                    device.DeviceOnlineStatusChanged += OnDeviceOnlineStatusChanged;
                    device.CheckIsOnline();

                    // From here the online checker watches the new device.
                    deviceOnlineChecker.HardwareInterface = device;
                    deviceInfoSet = true;
                    DeviceId = deviceId;
                    Instrumentation.DeviceInfoSet = true;
                }
                catch (Exception ex)
                {
                    var reason = ex.Message;
                    // ClearDevice also empties DeviceId, so a failed selection leaves no device
                    // selected or pending.
                    ClearDevice();
                    throw;
                }

            }
        }

        /// <summary>
        /// No zero-conf lookup here, so an unreachable address still gets a device object and no
        /// pending state arises.
        /// </summary>
        public void SetDevice(string deviceId, string ipAddress, string ipPort)
        {
            if (device != null)
            {
                device.IsOnline = false;
            }

            try
            {
                device = new CABoard
                {
                    IpAddress = System.Net.IPAddress.Parse(ipAddress),
                    DataAcquisitionPort = Convert.ToInt32(ipPort)
                };
                device.DeviceOnlineStatusChanged += OnDeviceOnlineStatusChanged;
                device.CheckIsOnline();

                deviceOnlineChecker.HardwareInterface = device;
                deviceInfoSet = true;
                DeviceId = deviceId;
                Instrumentation.DeviceInfoSet = true;
            }
            catch (Exception ex)
            {
                var reason = ex.Message;
                ClearDevice();
                throw;
            }
        }
        
        /// <summary>
        /// Ports are compared as text, so "05000" does not equal a stored 5000 (which prints
        /// "5000") and the caller sets the device again.
        /// </summary>
        public bool AreDeviceSettingsEqual(string deviceId, string ipAddress, string ipPort)
        {
            bool returnVal = false;

            if ((deviceId == DeviceId) && (device != null) && (ipAddress == device.IpAddress.ToString()) && (ipPort == device.DataAcquisitionPort.ToString()))
            {
                returnVal = true;
            }

            return returnVal;
        }
        
        public void ClearDevice()
        {
            // The checker is detached first so it stops using the device that is dropped below.
            deviceOnlineChecker.HardwareInterface = null;

            if (device != null){ device.IsOnline = false; }

            device = null;
            deviceInfoSet = false;
            DeviceId = "";
            Instrumentation.DeviceInfoSet = false;
        }

        /// <summary>
        /// "Other" is appended to the announced names on each read; the setter discards its value.
        /// </summary>
        public List<string> AvailableDeviceNames
        {
            get
            {
                var deviceNames = evrariaZeroConfDevices.GetDeviceNames();
                deviceNames.Add("Other");
                return deviceNames;
            }
            set {}
        }

        private void OnDeviceNameListChanged(object sender, EventArgs e)
        {
            // For an id still unannounced, SetDevice runs ClearDevice and then restores the same
            // DeviceId, so the id stays pending until it appears.
            if (!string.IsNullOrEmpty(DeviceId) && !deviceInfoSet)
            {
                SetDevice(DeviceId);  // reset active device info
            }
            // Listeners hear of the change after any pending device has been set.
            DeviceNameListChanged?.Invoke(sender, e);
        }

        public event EventHandler DeviceNameListChanged;


        #region IDisposable Support
        private bool disposed = false;

        /// <summary>
        /// Polling and online checking run from construction until an acquisition starts or the
        /// layer is disposed.
        /// </summary>
        public DataAcquisitionLayer()
        {
            evrariaZeroConfDevices = new EVRARIAZeroConfDevices();
            evrariaZeroConfDevices.StartZeroConfPolling();
            evrariaZeroConfDevices.ZeroConfDevicesChanged += OnDeviceNameListChanged;

            deviceOnlineChecker = new DeviceOnlineChecker();
            deviceOnlineChecker.StartDeviceOnlineChecking();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose does nothing.
            if (disposed)
                return;

            // Everything released here is a managed object, so the finalizer path has nothing to
            // do.
            if (disposing)
            {
                device?.StopReadData();
                dataAcquisitionBusinessLogic?.Stop();

                evrariaZeroConfDevices.StopZeroConfPolling();
                deviceOnlineChecker.StopDeviceOnlineChecking();
            }

            disposed = true;
        }
        #endregion
    }
}
