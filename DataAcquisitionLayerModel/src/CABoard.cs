/*
 * Connects to a data acquisition board over one TCP interface and passes it the shared ring buffer
 * and reset event when reading starts. CheckIsOnline connects when the board is offline and only
 * pings it when it is online, so a failed ping is the only way back to offline. The online status
 * is kept here and raises DeviceOnlineStatusChanged only when it actually changes. Errors from the
 * interface's reading are re-raised as this object's DataAcquisitionError. The signal and
 * initialization members do nothing here.
 */
using System;
using System.Threading;
using System.Net;

namespace DataAcquisitionLayer.Model
{
    public class CABoard : IHardwareInterface
    {
        private ITcpIpInterface dataAcquisitionInterface;
        private bool isOnline = false;
        private IPAddress ipAddress;
        private int messagePort;

        public event EventHandler DeviceOnlineStatusChanged;

        public event EventHandler DataAcquisitionError;
        private void OnDataAcquisitionError(object sender, EventArgs e)
        {
            DataAcquisitionError?.Invoke(sender, e);
        }

        public bool IsOnline
        {
            get { return isOnline; }
            // Setting the same value again raises no event, so subscribers see only real
            // transitions.
            set
            {
                if (value != isOnline)
                {
                    isOnline = value;
                    DeviceOnlineStatusChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public RingBuffer RingBuffer { get; set; }
        public AutoResetEvent ResetEvent { get; set; }

        public IPAddress IpAddress
        {
            get { return ipAddress; }
            set
            {
                // The interface is created in the constructor, so it always exists when the
                // address is forwarded to it.
                ipAddress = value;
                dataAcquisitionInterface.IpAddress = ipAddress;
            }
        }
        /// <summary>
        /// There is no backing field: the port is read from and written to the interface, and 0 or
        /// 65536 throws before anything changes.
        /// </summary>
        public int DataAcquisitionPort
        {
            get { return dataAcquisitionInterface.Port; }
            set
            {
                if (value < 1 || value > 65535) { throw new Exception("Invalid IP port number"); }
                dataAcquisitionInterface.Port = value;
            }
        }
        /// <summary>
        /// The message port is only stored here and is not handed to any interface by this class.
        /// </summary>
        public int MessagePort
        {
            get { return messagePort; }
            set
            {
                if (value < 1 || value > 65535) { throw new Exception("Invalid IP port number"); }
                messagePort = value;
            }
        }
        public DataAcquisitionParameters DataAcquisitionParameters { get; set; }
        public System.Collections.Generic.List<string> AvailableChannelNames { get; set; } = new System.Collections.Generic.List<string>();


        public CABoard()
        {
            dataAcquisitionInterface = new TcpIpInterface();
        }

        public void CheckIsOnline()
        {
            if (!IsOnline)
            {
                ConnectToHardware();
            }
            else
            {
                IsReachable();
            }
        }

        /// <summary>
        /// A successful ping never sets the board online; only ConnectToHardware does.
        /// </summary>
        public bool IsReachable()
        {
            var isReachable = dataAcquisitionInterface.PingDevice();
            if (!isReachable)
            {
                IsOnline = false;
            }
            return isReachable;
        }

        /// <summary>
        /// Exceptions from the interface check reach the caller unchanged, and a check that finds
        /// the device offline leaves IsOnline as it was.
        /// </summary>
        public void ConnectToHardware()
        {
            try
            {
                dataAcquisitionInterface.CheckIsOnline();
                if (dataAcquisitionInterface.IsOnline)
                {
                    IsOnline = true;
                }
            }
            catch
            {
                throw;
            }
        }

        public void InitializeDataAcquisition()
        {
        }

        public void StartReadData()
        {
            // pass buffer, etc to dataAcquisition object
            dataAcquisitionInterface.RingBuffer = this.RingBuffer;
            // The buffer and event are handed over before reading starts, so the interface writes
            // into the instances the caller supplied.
            dataAcquisitionInterface.ResetEvent = ResetEvent;
            dataAcquisitionInterface.DataAcquisitionError += OnDataAcquisitionError;
            dataAcquisitionInterface.StartReadData();
        }

        public void StopReadData()
        {
            dataAcquisitionInterface.StopReadData();
        }

        public void ConnectSignalInterface()
        {
        }

        public void DisconnectSignalInterface()
        {
        }

        // Send command to start/stop data acq
        public void Signal(bool onOff)
        {
        }
   }
}
