/*
 * Opens an SFTP session to a device described by ZeroConfInfo, signing in as "laser" with a
 * private key from that info, then uploads a probe definition file and downloads a dictionary
 * file. InitializeCommunications tries two keys in turn through OpenSftpClient, which builds the
 * client, hooks the host-key and error handlers, and connects. Host keys are pinned per address in
 * a local known_hosts file. An error on the connection clears the shared Instrumentation flag and
 * reconnects. SendFile and GetDictionary use the client that the last connect created, and any
 * failure in them is logged rather than thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using NLog;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace DataAcquisitionLayer.Model
{
    public class SftpFileTransfer
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Replaced by each OpenSftpClient call and read by the transfer methods and the handlers.
        /// </summary>
        private SftpClient sftpc;

        private const string ProbeDefFilename = "ProbeDef.xml";
        private const string ProbeDefFolderOnInterfaceBox = "/home/laser/";
        private const string DictionaryFullPathOnInterfaceBox = "/home/laser/dictionary.txt";
        /// <summary>
        /// Each line holds the address, the key name and the Base64 host key, separated by spaces.
        /// </summary>
        private static readonly string KnownHostsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EVRARIA Photonics", "WeldMonitor", "known_hosts");

        public ZeroConfDeviceInfo ZeroConfInfo { get; set; }

        /// <summary>
        /// Returns true once a key connects: RsaKey first, then RsaKeyLaser if the first key was
        /// empty or failed; errors, including a null ZeroConfInfo, are logged and give false.
        /// </summary>
        public bool InitializeCommunications()
        {
            bool retVal = false;
            try
            {
                if (!String.IsNullOrEmpty(ZeroConfInfo.RsaKey))
                {
                    retVal = OpenSftpClient(ZeroConfInfo.RsaKey);
                }
            }
            catch(Exception e)
            {
                logger.Error(e);
            }
            
            try
            {
                if (!retVal)
                {
                    if (!String.IsNullOrEmpty(ZeroConfInfo.RsaKeyLaser))
                    {
                        retVal = OpenSftpClient(ZeroConfInfo.RsaKeyLaser);
                    }
                }
            }
            catch(Exception e)
            {
                logger.Error(e);
            }
            return retVal;
        }

        private bool OpenSftpClient(string rsaKey)
        {
            bool retVal = false;
            try
            {
                // The key text is read back as UTF-8 bytes so it can be parsed as a private key
                // file.
                MemoryStream OutFile = new MemoryStream(Encoding.UTF8.GetBytes(rsaKey));
                PrivateKeyFile rsaKeyFile = new PrivateKeyFile(OutFile);

                // This overwrites the user name in the shared ZeroConfInfo, not just for this
                // connection.
                if (ZeroConfInfo.UserName != "laser")
                {
                    ZeroConfInfo.UserName = "laser";
                    logger.Info("Username set to laser in ControllerFileTransfer.InitializeCommunications");
                }
                ConnectionInfo ConnNew = new ConnectionInfo(ZeroConfInfo.IpAddressString, ZeroConfInfo.UserName, new PrivateKeyAuthenticationMethod(ZeroConfInfo.UserName, rsaKeyFile));

                sftpc = new SftpClient(ConnNew);
                sftpc.HostKeyReceived += LocalHostKeyReceived; 
                // Each SFTP request gets two seconds before it times out.
                sftpc.OperationTimeout = new TimeSpan(0, 0, 2);
                sftpc.ErrorOccurred += ErrorOccurred;
                sftpc.Connect();
                // Reached only when Connect returned without throwing, so the flag means a live
                // session.
                Instrumentation.SftpClientConnected = true;
                retVal = true;
            }
            catch (Exception fileExc)
            {
                logger.Error(fileExc);
            }
            return retVal;
        }

        private void LocalHostKeyReceived(object sender, HostKeyEventArgs e)
        {
            byte[] FingerPrint = e.FingerPrint;
            byte[] HostKey = e.HostKey;
            string HostKeyName = e.HostKeyName;
            int KeyLength = e.KeyLength;
            bool cantrust = e.CanTrust;
            // The first key an address shows is kept; later, only that key is trusted there.
            string host = ZeroConfInfo.IpAddressString + " " + HostKeyName + " ";
            string entry = host + Convert.ToBase64String(HostKey);
            // Matching on address plus key name lets one address keep a separate entry for each
            // key type.
            string knownHost = File.Exists(KnownHostsFile) ? File.ReadAllLines(KnownHostsFile).FirstOrDefault(x => x.StartsWith(host)) : null;
            // With no file or no matching line, the key is trusted and recorded below; with a
            // matching line, the Base64 key must be identical.
            e.CanTrust = knownHost == null || knownHost == entry;
            if (knownHost == null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(KnownHostsFile));
                File.AppendAllLines(KnownHostsFile, new[] { entry });
            }
            // A refused key fails the connection, which ErrorOccurred would then retry without end.
            if (!e.CanTrust)
            {
                sftpc.ErrorOccurred -= ErrorOccurred;
            }
        }

        /// <summary>
        /// The reconnect builds a new client; if both keys fail it returns false and the flag stays
        /// false.
        /// </summary>
        private void ErrorOccurred(object sender, ExceptionEventArgs e)
        {
            Instrumentation.SftpClientConnected = false;
            InitializeCommunications();
        }

        public bool CloseCommunications()
        {
            bool retVal = false;
            if(sftpc != null)
            {
                sftpc.ConnectionInfo.Timeout = new TimeSpan(0);
                sftpc.Disconnect();
                Instrumentation.SftpClientConnected = false;
            }
            // True is returned whether or not a client existed.
            retVal = true;
            return retVal;
        }

        public void SendFile( MemoryStream file )
        {
            try
            {
                // The remote path is fixed: /home/laser/ProbeDef.xml, replacing any file already
                // there.
                sftpc.UploadFile(file, ProbeDefFolderOnInterfaceBox + ProbeDefFilename);
                logger.Info("Sent ProbeDef file");
            }
            catch (Exception e)
            { 
                logger.Error(e);
            }
        }

        /// <summary>
        /// The downloaded bytes leave the stream positioned at their end, so a reader has to rewind
        /// it first.
        /// </summary>
        public MemoryStream GetDictionary()
        {
            MemoryStream dictFile = new MemoryStream();
            try
            {
                sftpc.DownloadFile(DictionaryFullPathOnInterfaceBox, dictFile);
            }
            catch(Exception ex)
            {
                logger.Error("Error copying dictionary file " + DictionaryFullPathOnInterfaceBox);
                logger.Error(ex.Message);
            }
            // If the first download wrote nothing, /home/root/dictionary.txt is tried; bytes
            // partly written before a failure skip this fallback.
            if(dictFile.Length <= 0)
            {
                string secondLocation = DictionaryFullPathOnInterfaceBox.Replace("/laser/", "/root/");
                try
                {
                    sftpc.DownloadFile(secondLocation, dictFile);
                }
                catch (Exception l2e)
                {
                    logger.Error("Error copying dictionary file " + secondLocation);
                    logger.Error(l2e);
                }
                if (dictFile.Length <= 0)
                {
                    logger.Error("Error reading dictionary from WeldMonitor interface");
                }
            }
            // The stream may be empty, and callers can tell that only from its length.
            return dictFile;
        }
    }
}
