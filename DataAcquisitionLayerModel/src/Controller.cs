/*
 * Drives a controller device through two TCP interfaces, one for data acquisition and one for
 * digital I/O, plus an SFTP link used to download the device dictionary and upload probe
 * definitions. CheckIsOnline either connects, which probes both interfaces, opens SFTP and reads
 * the enabled channel names, or pings and drops offline, which closes SFTP.
 * InitializeDataAcquisition builds a probe definition from DataAcquisitionParameters and uploads
 * it. Setting new parameters re-uploads it only while acquisition is running. StartReadData and
 * StopReadData hand the shared ring buffer and reset event to the acquisition interface and drive
 * the output signal low around a run.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using System.Net;
using WeldMonitorCommonClasses.Model;

namespace DataAcquisitionLayer.Model
{
    public class Controller : IHardwareInterface
    {
        private ITcpIpInterface dataAcquisitionInterface;
        private ITcpIpInterface digitalIOInterface;
        private IPAddress ipAddress;
        private bool isOnline = false;
        private DataAcquisitionParameters dataAcquisitionParameters;
        /// <summary>
        /// Holds the last failure from the acquisition interface check, replaced only when a new
        /// failure has a different HResult.
        /// </summary>
        private Exception savedException1;
        /// <summary>
        /// Same as savedException1, for the digital I/O interface.
        /// </summary>
        private Exception savedException2;
        private ControllerCommands controllerCommands;
        private SftpFileTransfer sftp;

        public IPAddress IpAddress
        {
            get { return ipAddress; }
            set
            {
                // One device address serves both interfaces, so both are updated together.
                ipAddress = value;
                dataAcquisitionInterface.IpAddress = ipAddress;
                digitalIOInterface.IpAddress = ipAddress;
            }
        }

        public int DataAcquisitionPort
        {
            get { return dataAcquisitionInterface.Port; }
            set
            {
                if (value < 1 || value > 65535) { throw new Exception("Invalid IP port number"); }
                dataAcquisitionInterface.Port = value;
            }
        }

        public int MessagePort
        {
            // The message port is the digital I/O interface's port.
            get { return digitalIOInterface.Port; }
            set
            {
                if (value < 1 || value > 65535) { throw new Exception("Invalid IP port number"); }
                digitalIOInterface.Port = value;
            }
        }

        public event EventHandler DeviceOnlineStatusChanged;

        public bool IsOnline
        { 
            get { return isOnline; }
            set
            {
                if (value != isOnline)
                {
                    isOnline = value;
                    DeviceOnlineStatusChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public ZeroConfDeviceInfo ZeroConfInfo { get; set; }
        public DataAcquisitionParameters DataAcquisitionParameters
        {
            get { return dataAcquisitionParameters; }
            set
            {
                dataAcquisitionParameters = value;
                // Assigning parameters may upload a new probe definition at once, so the SFTP link
                // must already be open if acquisition is in progress.
                CheckSendDataAcqParams();
            }
        }

        public System.Collections.Generic.List<string> AvailableChannelNames { get; set; } = new System.Collections.Generic.List<string>();


        public Controller()
        {
            dataAcquisitionInterface = new TcpIpInterface();
            digitalIOInterface = new TcpIpInterface();
            controllerCommands = new ControllerCommands();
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

        public bool IsReachable()
        {
            // Only the acquisition interface is pinged; the digital I/O link is not checked here.
            var isReachable = dataAcquisitionInterface.PingDevice();
            if (! isReachable)
            {
                IsOnline = false;
                // SFTP is closed on loss of reachability so the next ConnectToHardware opens a
                // fresh session.
                CloseSftp();
            }
            return isReachable;
        }

        public void ConnectToHardware()
        {
            try
            {
                // Each interface check is wrapped on its own so a failure on the first still lets
                // the second be checked; failures are recorded, not rethrown.
                dataAcquisitionInterface.CheckIsOnline();
            }
            catch (Exception ex1)
            {
                if (savedException1 != null)
                {
                    if (savedException1.HResult != ex1.HResult)
                    {
                        savedException1 = ex1;
                    }
                }
                else
                {
                    savedException1 = ex1;
                }
            }

            try
            {
                digitalIOInterface.CheckIsOnline();
            }
            catch (Exception ex2)
            {
                if (savedException2 != null)
                {
                    if (savedException2.HResult != ex2.HResult)
                    {
                        savedException2 = ex2;
                    }
                }
                else
                {
                    savedException2 = ex2;
                }
            }

            // IsOnline is set last, after SFTP is open and AvailableChannelNames is filled, so
            // subscribers to the status event already see the channel list. If either interface is
            // offline, nothing changes.
            if (dataAcquisitionInterface.IsOnline && digitalIOInterface.IsOnline)
            {
                OpenSftp();
                GetAvailableChannels();
                IsOnline = true;
            }
        }

        private void GetAvailableChannels()
        {
            // The work runs on a task that is waited on, so the call still blocks, and a failure
            // inside it surfaces from Wait as an AggregateException.
            var task = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                var ms = SftpGetDictionary();
                // The dictionary stream is rewound so FindChannels reads it from the beginning.
                ms.Position = 0;
                AvailableChannelNames = FindChannels(ms);
            });
            task.Wait();
        }

        public void ConnectSignalInterface()
        {
            digitalIOInterface.Connect();
        }

        public void DisconnectSignalInterface()
        {
            digitalIOInterface.Disconnect();
        }

        // Send command via interface to change signal state
        public void Signal(bool onOff)
        {
            // When the digital I/O interface is not connected, no command is written and the call
            // has no effect.
            if ((digitalIOInterface as TcpIpInterface).IsConnected)
            {
                if (onOff)
                {
                    digitalIOInterface.Write(controllerCommands.SignalOn());
                }
                else
                {
                    digitalIOInterface.Write(controllerCommands.SignalOff());
                }
            }
        }

        private void OpenSftp()
        {
            sftp = new SftpFileTransfer { ZeroConfInfo = ZeroConfInfo};
            sftp.InitializeCommunications();
        }

        private MemoryStream SftpGetDictionary()
        {
            return sftp.GetDictionary();
        }

        private void SftpSendProbeDef(MemoryStream ms)
        {
            sftp.SendFile(ms);
        }

        private void CloseSftp()
        {
            if (sftp != null)
            {
                sftp.CloseCommunications();
            }
        }

        /// <summary>
        /// Only lines containing PROBE are examined. Each is split on commas, and the text after
        /// the first colon of an item containing NAME becomes the name. For an item containing
        /// PROBE, closing braces are blanked and the result is trimmed; a value of ENABLE adds the
        /// current name. For example, "{NAME: Ch1, PROBE: ENABLE}" yields Ch1. The name must come
        /// before the PROBE item in the line, otherwise the empty default is added. An item holding
        /// NAME or PROBE with no colon throws IndexOutOfRangeException.
        /// </summary>
        private List<string> FindChannels(MemoryStream memoryStream)
        {
            var channelNames = new List<string>();
            var sr = new StreamReader(memoryStream);
            while (!sr.EndOfStream)
            {
                string line = sr.ReadLine();
                if (line.Contains("PROBE"))
                {
                    string boardProbeName = "";
                    string boardProbeSetting = "";

                    string[] components = line.Split(',');
                    foreach (var item in components)
                    {
                        if (item.Contains("NAME"))
                        {
                            boardProbeName = item.Split(':')[1].Trim();
                        }
                        if (item.Contains("PROBE"))
                        {
                            boardProbeSetting = item.Split(':')[1].Replace('}', ' ').Trim();
                            if (boardProbeSetting == "ENABLE")
                            {
                                // probe is enabled, add it to the list:
                                channelNames.Add(boardProbeName);
                            }
                        }
                    }
                }
            }
            return channelNames;
        }

        public void InitializeDataAcquisition()
        {
            SendProbeDef();
        }

        private void SendProbeDef()
        {
            var pd = CreateProbeDefinition();
            // The stream is rewound after writing so the upload sends it from its start.
            var ms = pd.WriteFileAsStream();
            ms.Position = 0;
            SftpSendProbeDef(ms);
        }

        private void CheckSendDataAcqParams()
        {
            if (dataAcquisitionInterface.DataAcquisitionInProgress)
            {
                SendProbeDef();
            }
        }

        /// <summary>
        /// SampleCount is WeldDuration times DataRate times 1000, and SamplingPeriodNs is 1e9
        /// divided by DataRate times 1000. For Duration 2 and DataRate 10, that gives 20000 samples
        /// and 100000 ns. The probe names are the channel ids in order. A null
        /// DataAcquisitionParameters or an unconvertible value throws, and the exception is
        /// rethrown unchanged.
        /// </summary>
        private ProbeDefinition CreateProbeDefinition()
        {
            var probedef = new ProbeDefinition();

            try
            {
                probedef.WeldDuration = Convert.ToSingle(DataAcquisitionParameters.Duration);
                probedef.DataRate = Convert.ToSingle(DataAcquisitionParameters.DataRate);   // kHz
                probedef.TriggerType = DataAcquisitionParameters.TriggerType;

                // compute sample count
                probedef.SampleCount = Convert.ToUInt64(probedef.WeldDuration * probedef.DataRate * 1000f);

                // compute sampling period
                // Convert to nanoseconds:
                // (1 sec * 10^9 ns/sec) / (DataRate * 10^3 samples/sec) == SamplePeriod in ns
                // -->  10^6 / DataRate == SamplePeriod in ns
                probedef.SamplingPeriodNs = Convert.ToUInt64(1.0E9f / (probedef.DataRate * 1000f));

                probedef.ProbeName = new List<string>();
                foreach (var channel in DataAcquisitionParameters.ChannelIds)
                {
                    probedef.ProbeName.Add(channel);
                }
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                throw;
            }
            return probedef;
        }

        public RingBuffer RingBuffer { get; set; }
        public AutoResetEvent ResetEvent { get; set; }

        public event EventHandler DataAcquisitionError;
        private void OnDataAcquisitionError(object sender, EventArgs e)
        {
            DataAcquisitionError?.Invoke(sender, e);
        }

        public void StartReadData()
        {
            // initial state of output signal
            Signal(false);

            // pass buffer, etc to dataAcquisition object
            dataAcquisitionInterface.RingBuffer = this.RingBuffer;
            dataAcquisitionInterface.ResetEvent = ResetEvent;
            dataAcquisitionInterface.DataAcquisitionError += OnDataAcquisitionError;
            dataAcquisitionInterface.StartReadData();
        }

        public void StopReadData()
        {
            dataAcquisitionInterface.StopReadData();
            // The signal is driven low again after reading stops.
            Signal(false);
        }

    }
}
