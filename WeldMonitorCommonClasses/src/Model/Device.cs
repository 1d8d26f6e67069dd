/*
 * Keeps one controller's connection settings and tracks whether it can be reached, raising
 * PropertyChanged only when IsOnline actually flips. A check probes the data port and, when both
 * message address and port are set, the message port, each with a TCP connect that must finish
 * within one second. CheckDeviceOnline can only raise IsOnline to true, while CheckDeviceOffline
 * sets it either way. Both share a guard flag and a lock, so checks run one at a time and a call
 * made while one runs returns without checking. Connection failures are logged once per distinct
 * error code per port, not on every poll.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;

namespace WeldMonitorCommonClasses.Model
{
    public class Device : INotifyPropertyChanged
    {
        public string Id { get; set; }
        public bool SupportsBonjour { get; set; }
        public bool ManuallyEntered { get; set; }

        public string IpAddressString { get; set; } = "";
        public string IpPortString { get; set; } = "";
        public string RsaKey { get; set; }
        /// <summary>
        /// Assigning the current value does nothing, so listeners such as the data acquisition
        /// layer react only to real online/offline transitions.
        /// </summary>
        public bool IsOnline
        {
            get { return isOnline; }
            set
            {
                if (isOnline != value)
                {
                    isOnline = value;
                    OnPropertyChanged("IsOnline");
                }
            }
        } private bool isOnline = false;
        public string UserName { get; set; } = "";
        public string MessageIpAddress { get; set; } = "";
        public string MessageIpPort { get; set; } = "";
        public string CommandIpAddress { get; set; } = "";
        public string CommandIpPort { get; set; } = "";
        public string RsaKeyLaser { get; set; }

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        // Corresponds to the copy constructor
        public Device Copy()
        {
            // Copies every setting but not IsOnline, the port flags, saved errors or event
            // subscribers, so the copy starts offline with no listeners.
            Device device = new Device();

            device.Id = Id;
            device.IpAddressString = IpAddressString;
            device.IpPortString = IpPortString;
            device.RsaKey = RsaKey;
            device.MessageIpAddress = MessageIpAddress;
            device.MessageIpPort = MessageIpPort;
            device.UserName = UserName;
            device.CommandIpAddress = CommandIpAddress;
            device.CommandIpPort = CommandIpPort;
            device.SupportsBonjour = SupportsBonjour;
            device.ManuallyEntered = ManuallyEntered;
            device.RsaKeyLaser = RsaKeyLaser; 
            
            return device;
        }

        public void Close()
        {
           
        }

        public void RestartCheckDeviceOnline()
        {
            // Clears the guard flag so the next CheckDeviceOnline or CheckDeviceOffline call runs
            // even if the flag was left set.
            inCheckDeviceOnlineOffline = false;
        }

        /// <summary>
        /// Only promotes the device to online; a failed check leaves IsOnline as it was. Example:
        /// data port reachable and MessageIpPort empty gives online; if MessageIpPort is set but
        /// MessageIpAddress is empty, the message probe is skipped, messagePortIsOnline stays false
        /// and the device is not reported online.
        /// </summary>
        public void CheckDeviceOnline()
        {
            if (!inCheckDeviceOnlineOffline)
            {
                inCheckDeviceOnlineOffline = true;

                // Serializes probes, because CheckDeviceConnectivity overwrites the shared port
                // flags read just after it.
                lock (CheckDeviceOnlineObject)
                {
                    CheckDeviceConnectivity();

                    // Must have the dataAcquisitionPortIsOnline
                    if (dataAcquisitionPortIsOnline && (String.IsNullOrEmpty(MessageIpPort) || messagePortIsOnline))
                    {
                        IsOnline = true;

                        logger.Info("Device " + Id + " is online");
                    }
                }

                inCheckDeviceOnlineOffline = false;
            }
        }

        /// <summary>
        /// Unlike CheckDeviceOnline, sets IsOnline in both directions with the same rule, and logs
        /// only when the result is offline.
        /// </summary>
        public void CheckDeviceOffline()
        {
            if (!inCheckDeviceOnlineOffline)
            {
                inCheckDeviceOnlineOffline = true;

                lock (CheckDeviceOnlineObject)
                {
                    CheckDeviceConnectivity();

                    // Must have the dataAcquisitionPortIsOnline  (StartPort)
                    if (dataAcquisitionPortIsOnline && (String.IsNullOrEmpty(MessageIpPort) || messagePortIsOnline))
                    {
                        IsOnline = true;
                    }
                    else
                    {
                        IsOnline = false;

                        logger.Info("Device " + Id + " is offline");
                    }
                }

                inCheckDeviceOnlineOffline = false;
            }
        }

        /// <summary>
        /// Results of the last CheckDeviceConnectivity run, read by the two check methods right
        /// after it returns inside the lock.
        /// </summary>
        private bool dataAcquisitionPortIsOnline = false;
        private bool messagePortIsOnline = false;
        /// <summary>
        /// Last logged failure for the data port and message port; compared by HResult to suppress
        /// repeated log entries.
        /// </summary>
        private System.Exception savedException1 = null;
        private System.Exception savedException2 = null;

        /// <summary>
        /// Resets both flags first, so a skipped probe (empty address or port) or a failed one
        /// leaves its flag false. Parse errors from a malformed address or non-numeric port land in
        /// the same catch as connection failures.
        /// </summary>
        public void CheckDeviceConnectivity()
        {
            dataAcquisitionPortIsOnline = false;
            messagePortIsOnline = false;

            try
            {
                if (!String.IsNullOrEmpty(IpAddressString) && !String.IsNullOrEmpty(IpPortString))
                {
                    CheckTcpClientOnline(System.Net.IPAddress.Parse(IpAddressString), Convert.ToInt32(IpPortString));
                    dataAcquisitionPortIsOnline = true;

                    savedException1 = null;
                }
            }
            catch (System.Exception e)
            {
                // Logs only when the error code differs from the last logged one; a success resets
                // the saved error to null, so the first failure after a recovery is logged again.
                if (savedException1 != null)
                {
                    if (savedException1.HResult != e.HResult)
                    {
                        logger.Error("Error connecting to data port");
                        logger.Error("Device ID = " + Id);
                        logger.Error("Device I/P Address = " + IpAddressString);
                        logger.Error("Device Port = " + IpPortString);
                        logger.Error(e);
                        savedException1 = e;
                    }
                }
                else
                {
                    logger.Error("Error connecting to data port");
                    logger.Error("Device ID = " + Id);
                    logger.Error("Device I/P Address = " + IpAddressString);
                    logger.Error("Device Port = " + IpPortString);
                    logger.Error(e);
                    savedException1 = e;

                }
            }
            try
            {
                if (!String.IsNullOrEmpty(MessageIpAddress) && !String.IsNullOrEmpty(MessageIpPort))
                {
                    CheckTcpClientOnline(System.Net.IPAddress.Parse(MessageIpAddress), Convert.ToInt32(MessageIpPort));
                    messagePortIsOnline = true;

                    savedException2 = null;

                }
            }
            catch (System.Exception e)
            {
                if (savedException2 != null)
                {
                    if (savedException2.HResult != e.HResult)
                    {
                        logger.Error("Error connecting to command port");
                        logger.Error(e);
                        savedException2 = e;
                    }
                }
                else
                {
                    logger.Error("Error connecting to command port");
                    logger.Error(e);
                    savedException2 = e;
                }
            }
        }

        /// <summary>
        /// Returns normally only when a connection is made within one second; a timeout throws
        /// TimeoutException and EndConnect rethrows a refused or failed connect. The connection is
        /// closed straight away, so it serves only as a reachability test.
        /// </summary>
        public void CheckTcpClientOnline(IPAddress ipAddress, int ipPort)
        {
            // Should prevent connection refusal errors appearing in firewall
            using (TcpClient tcpClient = new TcpClient())
            {
                var result = tcpClient.BeginConnect(ipAddress, ipPort, null, null);
                var success = result.AsyncWaitHandle;

                try
                {
                    if (!result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(1)))
                    {
                        //timeout
                        tcpClient.Close();

                        // timeout exception
                        throw new TimeoutException();
                    }

                    tcpClient.EndConnect(result);
                }
                finally
                {
                    // Runs on success, timeout and failure alike, closing the wait handle and the
                    // socket.
                    success.Close();
                    tcpClient.Close();
                }
            }
        }

        private readonly object CheckDeviceOnlineObject = new object();
        /// <summary>
        /// Set while a check runs; reset by the check itself or by RestartCheckDeviceOnline.
        /// </summary>
        private bool inCheckDeviceOnlineOffline = false;

        // The NotifyPropertyChanged interface
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the delegate to a local so a listener removed between the null test and the call
        /// cannot cause a null invocation.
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
