/*
 * Moves files between the local machine and a remote controller over SFTP. It downloads a
 * dictionary file into a local folder, and it uploads a probe definition file from that folder
 * each time a background thread is signalled. Start opens the connection with the device's private
 * key and then launches the worker thread; Stop raises the end flag, wakes and joins the thread,
 * then disconnects. The send methods recompute the sample values on a private copy of the probe
 * definition, which SetProbeDefinition must create first. They then write that copy and set the
 * shared AutoResetEvent so the worker uploads it.
 */
using NLog;
using Renci.SshNet;
using Renci.SshNet.Common;
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using WeldMonitorCommonClasses.Model;

namespace WeldMonitorDataAcquisition.Model
{
    public class ControllerFileTransfer
    {
        /// <summary>
        /// Transfer the dictionary file to the local folder.
        /// Transfer the ProbeDef.xml configuration file to the controller.
        /// </summary>

        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Base folder for the dictionary copy, the known-hosts file and the uploaded ProbeDef.xml;
        /// it ends with a backslash so file names are appended directly.
        /// </summary>
        private const string LocalFolder = @"C:\ProgramData\ExampleVendor\WeldMonitor\";
        private const string LocalDictionaryFilename = "dictionary.txt";
        /// <summary>
        /// GetDictionary falls back to this path with /laser/ replaced by /root/, giving
        /// /home/root/dictionary.txt.
        /// </summary>
        private const string DictionaryFullPathOnInterfaceBox = @"/home/laser/dictionary.txt";
        private const string KnownHostsFile = LocalFolder + "known_hosts";

        private const string ProbeDefFilename = "ProbeDef.xml";
        private const string ProbeDefFolderOnInterfaceBox = @"/home/laser/";
        /// <summary>
        /// One client is used by both the worker thread and GetDictionary; each successful
        /// InitializeCommunications replaces it with a new instance.
        /// </summary>
        private SftpClient sftpc;
        private Thread sendFileThread;
        /// <summary>
        /// Set by StopThread and read by the worker after each wake-up to decide whether to exit.
        /// </summary>
        private bool endThread;
        /// <summary>
        /// Null until SetProbeDefinition runs, so both send methods need that call first.
        /// </summary>
        private ProbeDefinition pd;

        public Device CurrentDevice { get; set; }
        public AutoResetEvent ResetEvent { get; set; }

        public bool Connected { get; set; } = false;

        public bool Start()
        {
            bool returnValue = true;
            // A restart while a worker is alive stops it and closes the link first, so only one
            // worker waits on the event.
            if (sendFileThread != null)
            {
                if (sendFileThread.IsAlive)
                {
                    Stop();
                }
            }

            // The thread starts and Connected becomes true only when a connection was opened.
            returnValue = InitializeCommunications();
            if (returnValue == true)
            {
                StartThread();
                Connected = true;
            }

            return returnValue;
        }

        public void Stop()
        {
            StopThread();
            CloseCommunications();
            Connected = false;
        }

        private void StartThread()
        {
            endThread = false;
            // A fresh event per thread starts unsignalled, so the worker blocks until a send
            // method or StopThread sets it.
            ResetEvent = new AutoResetEvent(false);
            sendFileThread = new Thread(SendFile);
            sendFileThread.Start();
        }

        private void StopThread()
        {

            // The flag is set before signalling, so the woken worker returns instead of uploading;
            // Join then waits for that exit.
            endThread = true;
            if (ResetEvent != null)
            {
                ResetEvent.Set();
            }
            if (sendFileThread != null)
            {
                if (sendFileThread.IsAlive)
                {
                    sendFileThread.Join();
                }
            }

        }

        public void SendFile()
        {
            while (true)
            {
                ResetEvent.WaitOne();
                // Any Set that arrives between the wake-up and this Reset is cleared, so quick
                // repeated signals collapse into one upload of the file as it is then.
                ResetEvent.Reset();
                if (endThread == true)
                {
                    return;
                }
                using (FileStream fileStream = File.OpenRead(LocalFolder + ProbeDefFilename))
                {
                    // A dropped link is reopened here without checking the result; if reconnecting
                    // fails, the upload below throws and is logged.
                    if (sftpc.IsConnected == false)
                    {
                        InitializeCommunications();
                    }
                    try
                    {
                        // Errors are only logged; the file is not retried until the next signal.
                        sftpc.UploadFile(fileStream, ProbeDefFolderOnInterfaceBox + ProbeDefFilename);
                        logger.Info("Sent ProbeDef file");
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex);
                    }

                }

            }
        }

        public void GetDictionary()
        {
            string localPath = LocalFolder + LocalDictionaryFilename;
            // Any old copy is removed so a failed download leaves no stale dictionary behind.
            if (File.Exists(localPath))
            {
                File.Delete(localPath);
            }

            using (Stream dictionaryFile = new FileStream(localPath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                try
                {
                    sftpc.DownloadFile(DictionaryFullPathOnInterfaceBox, dictionaryFile);

                }
                catch (Exception ex1)
                {
                    logger.Error("Error copying dictionary file " + DictionaryFullPathOnInterfaceBox);

                    logger.Error(ex1.Message);
                }
                // An empty stream after the first attempt, from an error or an empty remote file,
                // triggers a second download into the same stream from the root home directory.
                if (dictionaryFile.Length == 0)
                {
                    string FullPathOnInterfaceBox = DictionaryFullPathOnInterfaceBox.Replace("/laser/", "/root/");
                    try
                    {
                        sftpc.DownloadFile(FullPathOnInterfaceBox, dictionaryFile);
                    }
                    catch (Exception ex2)
                    {
                        logger.Error("Error copying dictionary file " + FullPathOnInterfaceBox);
                        logger.Error(ex2);
                    }

                    // If both attempts fail, an empty dictionary.txt still remains at localPath.
                    if (dictionaryFile.Length == 0)
                    {
                        logger.Error("Error reading dictionary from WeldMonitor interface");
                    }
                }

            }
            if (File.Exists(localPath))
            {
                // The world SID is translated to its local account name, which then gets full
                // control of the downloaded file.
                SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                NTAccount account = everyone.Translate(typeof(NTAccount)) as NTAccount;
                string userName = account.ToString();
                FileSecurity fileSecurity = File.GetAccessControl(localPath);
                fileSecurity.AddAccessRule(new FileSystemAccessRule(userName, FileSystemRights.FullControl, AccessControlType.Allow));

                File.SetAccessControl(localPath, fileSecurity);

            }
        }

        public void SendFileToController()
        {
            // Example: WeldDuration 2 and DataRate 50 give SampleCount 2*50*1000 = 100000 and
            // SamplingPeriodNs 1e9/50000 = 20000. Convert rounds the floats to the nearest
            // integer, and a DataRate of zero makes the period infinite, so Convert throws
            // OverflowException.
            pd.SampleCount = Convert.ToUInt64(pd.WeldDuration * pd.DataRate * 1000);
            pd.SamplingPeriodNs = Convert.ToUInt64(1000000000f / (pd.DataRate * 1000f));
            pd.WriteFile();
            // The file is written before the event is set, so the woken worker uploads only after
            // the write has returned.
            ResetEvent.Set();
        }

        public void SendNextFileToController(float weldDuration)
        {
            // Same steps as SendFileToController, except that the weld duration is replaced first.
            pd.WeldDuration = Convert.ToSingle(weldDuration);
            pd.SampleCount = Convert.ToUInt64(pd.WeldDuration * pd.DataRate * 1000);
            pd.SamplingPeriodNs = Convert.ToUInt64(1000000000f / (pd.DataRate * 1000f));
            pd.WriteFile();
            ResetEvent.Set();
        }

        public void SetProbeDefinition(ProbeDefinition pd1)
        {

            // The copy takes duration, data rate, trigger type and a new list of probe names, so
            // later changes to pd1 do not reach it; a null ProbeName on pd1 makes the loop throw.
            pd = new ProbeDefinition();

            pd.WeldDuration = pd1.WeldDuration;
            pd.DataRate = pd1.DataRate;
            pd.TriggerType = pd1.TriggerType;

            pd.ProbeName = new System.Collections.Generic.List<string>();
            foreach (string s in pd1.ProbeName)
            {

                pd.ProbeName.Add(s);
            }
        }

        /// <summary>
        /// Use the device's private key to authorize.
        /// </summary>
        public bool InitializeCommunications()
        {
            // Up to two attempts: RsaKey first, then RsaKeyLaser only if the first did not
            // connect. Each attempt uses user name laser and a two-second operation timeout.
            bool returnValue = false;

 
                try
                {
                    Stream keyStream;

                    // With an empty key this block is skipped and returnValue stays false, so the
                    // second key is tried.
                    if (string.IsNullOrEmpty(CurrentDevice.RsaKey) == false)
                    {
                        keyStream = new MemoryStream(Encoding.UTF8.GetBytes(CurrentDevice.RsaKey));
                        PrivateKeyFile pkf = null;
                        pkf = new PrivateKeyFile(keyStream);

                        // The user name is overwritten on the shared Device object, not only for
                        // this connection.
                        if(CurrentDevice.UserName != "laser")
                        {
                            CurrentDevice.UserName = "laser";
                            logger.Info("Username set to laser in ControllerFileTransfer.InitializeCommunications");
                        }

                        ConnectionInfo connectionInfo = new ConnectionInfo(CurrentDevice.IpAddressString, CurrentDevice.UserName, new PrivateKeyAuthenticationMethod(CurrentDevice.UserName, pkf));

                        sftpc = new SftpClient(connectionInfo);

                        // The handler is attached before Connect so the host key check runs during
                        // the handshake.
                        sftpc.HostKeyReceived += LocalHostKeyReceived;
                        sftpc.OperationTimeout = new TimeSpan(0, 0, 2);
                        sftpc.Connect();

                        returnValue = true;

                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }

            // If neither key is set, no client is created, false is returned and sftpc keeps its
            // previous value.
            if (returnValue == false)
            {
                try
                {


                    if (string.IsNullOrEmpty(CurrentDevice.RsaKeyLaser) == false)
                    {
                        Stream keyStream = new MemoryStream(Encoding.UTF8.GetBytes(CurrentDevice.RsaKeyLaser));
                        PrivateKeyFile pkf = null;
                        pkf = new PrivateKeyFile(keyStream);

                        if (CurrentDevice.UserName != "laser")
                        {
                            CurrentDevice.UserName = "laser";
                            logger.Info("Username set to laser in ControllerFileTransfer.InitializeCommunications");
                        }

                        ConnectionInfo connectionInfo = new ConnectionInfo(CurrentDevice.IpAddressString, CurrentDevice.UserName, new PrivateKeyAuthenticationMethod(CurrentDevice.UserName, pkf));

                        sftpc = new SftpClient(connectionInfo);

                        sftpc.HostKeyReceived += LocalHostKeyReceived;
                        sftpc.OperationTimeout = new TimeSpan(0, 0, 2);
                        sftpc.Connect();

                        returnValue = true;

                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }
            return returnValue;
        }

        private void LocalHostKeyReceived(object sender, HostKeyEventArgs e)
        {
            var fingerPrint = e.FingerPrint;
            var hostKey = e.HostKey;
            var hostKeyName = e.HostKeyName;
            var keyLength = e.KeyLength;
            var canTrust = e.CanTrust;
            // The first key an address shows is kept; later, only that key is trusted there.
            var host = CurrentDevice.IpAddressString + " " + hostKeyName + " ";
            var entry = host + Convert.ToBase64String(hostKey);
            var knownHost = File.Exists(KnownHostsFile) ? File.ReadAllLines(KnownHostsFile).FirstOrDefault(x => x.StartsWith(host)) : null;
            // Setting CanTrust to false makes SSH.NET abort the connection, and the known-hosts
            // file is left unchanged.
            e.CanTrust = knownHost == null || knownHost == entry;
            if (knownHost == null)
            {
                Directory.CreateDirectory(LocalFolder);
                File.AppendAllLines(KnownHostsFile, new[] { entry });
            }
        }

        public bool CloseCommunications()
        {
            bool returnValue = false;
            if (sftpc != null)
            {
                sftpc.ConnectionInfo.Timeout = new TimeSpan(0);
                sftpc.Disconnect();
            }
            // Connected is cleared and true is returned whether or not a client existed.
            Connected = false;
            returnValue = true;
            return returnValue;
        }

    }

}
