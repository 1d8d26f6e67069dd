/*
 * Finds devices on the local network by resolving two Bonjour (mDNS) service types, and keeps a
 * list of them keyed by display name and sorted by Id. ProbeBonjour runs both resolves at once. It
 * then builds a device from each result of the first service and merges the second service's
 * fields into the device with the same Id, leaving the outcome in TempDevices. Either the
 * background polling thread started by StartZeroConfPolling or a single call to ReadZeroConfData
 * copies TempDevices into ZeroConfDevices and raises ZeroConfDevicesChanged. LockObject guards the
 * stored list, and readers copy or query it under the same lock.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Zeroconf;

namespace DataAcquisitionLayer.Model
{
    public class EVRARIAZeroConfDevices
    {
        #region Fields
        /// <summary>
        /// The published device list is only changed or reassigned under LockObject, and it is
        /// re-sorted by Id after each change, so GetDeviceNames returns names in order.
        /// </summary>
        List<ZeroConfDeviceInfo> ZeroConfDevices { get; set; } = new List<ZeroConfDeviceInfo>();
        /// <summary>
        /// Scratch list for one probe: ProbeBonjour replaces it with a new empty list, the two
        /// Process methods then replace it in turn, and the merge steps read the result.
        /// </summary>
        List<ZeroConfDeviceInfo> TempDevices;
        /// <summary>
        /// Only a lock token; it is not reassigned anywhere here, so locking stays valid while
        /// ZeroConfDevices itself is swapped for a new list.
        /// </summary>
        object LockObject { get; set; } = new Object();
        /// <summary>
        /// The current polling thread, kept so StartZeroConfPolling can Join a thread that was told
        /// to stop.
        /// </summary>
        Thread ZeroConfPollingThread;
        #endregion

        #region Events
        /// <summary>
        /// Raised after the stored list changes, outside the lock, on the polling thread or on the
        /// thread that called ReadZeroConfData.
        /// </summary>
        public event EventHandler ZeroConfDevicesChanged;
        #endregion

        #region Methods
        /// <summary>
        /// Returns the stored instance whose Id matches exactly, or null when none does.
        /// </summary>
        public ZeroConfDeviceInfo GetDeviceInfo(string deviceId)
        {
            ZeroConfDeviceInfo results = null;
            lock (LockObject)
            {
                results = ZeroConfDevices.FirstOrDefault(x => x.Id == deviceId);
            }
            return results;
        }

        /// <summary>
        /// Copies the Ids under the lock, so the caller can enumerate the result while polling
        /// reassigns the stored list.
        /// </summary>
        public List<string> GetDeviceNames()
        {
            var results = new List<string>();
            lock (LockObject)
            {
                foreach (var item in ZeroConfDevices)
                {
                    results.Add(item.Id);
                }
            }
            return results;
        }

        static NLog.Logger logger = LogManager.GetCurrentClassLogger();
        private bool endThread = false;
        private bool threadStartInProgress = false;
        private bool ThreadRunning = false;
        /// <summary>
        /// threadStartInProgress is set here and cleared by the new thread, so a second call in
        /// that window is counted and ignored. If a running thread has been told to stop, this call
        /// blocks on Join until that thread ends and then starts a fresh one. Any other running
        /// thread makes the call a no-op.
        /// </summary>
        public void StartZeroConfPolling()
        {
            if (threadStartInProgress)
            {
                Instrumentation.StartZeroConfPollingIgnored++;
                return;
            }

            if (ThreadRunning)
            {
                if (endThread)
                {
                    // the polling thread was signaled to end, so wait for it to finish
                    ZeroConfPollingThread.Join();
                }
                else
                {
                    Instrumentation.StartZeroConfPollingIgnored++;
                    // trying to start a thread while one is already running... just return
                    return;
                }
            }

            threadStartInProgress = true;
            endThread = false;
            ZeroConfPollingThread = new Thread(ZeroConfPolling);
            ZeroConfPollingThread.Priority = ThreadPriority.BelowNormal;
            ZeroConfPollingThread.Start();

            logger.Info("Started get Bonjour data thread");
        }

        /// <summary>
        /// Only sets a flag; the loop checks it after a complete probe and merge, so the thread may
        /// finish one more probe before it ends.
        /// </summary>
        public void StopZeroConfPolling()
        {
            endThread = true;
        }

        /// <summary>
        /// Body of the polling thread: it probes again as soon as each pass ends, with no pause
        /// beyond the resolve time, until endThread is seen.
        /// </summary>
        void ZeroConfPolling()
        {
            Instrumentation.ZeroConfPollingStarted();
            ThreadRunning = true;
            threadStartInProgress = false;
            while (true)
            {
                ProbeBonjour();

                var devicesChanged = false;
                lock (LockObject)
                {
                    // Drops stored devices whose Id the probe did not find. Example: stored A, B
                    // with probe results B, C removes A.
                    var count = ZeroConfDevices.RemoveAll(x => !TempDevices.Exists(x1 => x.Id == x1.Id));
                    if (count > 0)
                    {
                        devicesChanged = true;
                    }

                    foreach (var dev in TempDevices)
                    {
                        var device = ZeroConfDevices?.FirstOrDefault(x => x.Id == dev.Id);
                        if (device != null)
                        {
                            // Uses the field-by-field Equals below, so any changed address, port,
                            // user name or key replaces the stored entry.
                            if (!device.Equals(dev))
                            {
                                // IndexOf uses default equality, which is reference equality here
                                // because the class only overloads Equals, so it finds this exact
                                // stored object.
                                var index = ZeroConfDevices.IndexOf(device);
                                ZeroConfDevices[index] = dev;
                                devicesChanged = true;
                            }
                        }
                        else
                        {
                            // New Ids are appended and put in order by the sort below. Continuing
                            // the example, B is replaced if it differs and C is added, giving B, C
                            // and one event.
                            ZeroConfDevices.Add(dev);
                            devicesChanged = true;
                        }
                    }
                    if (devicesChanged)
                    {
                        // Sorting creates a new list, which replaces the field while the lock is
                        // still held.
                        ZeroConfDevices = ZeroConfDevices.OrderBy(x => x.Id).ToList();
                    }
                }
                if (devicesChanged)
                {
                    // Raised after the lock is released, at most once per pass.
                    ZeroConfDevicesChanged?.Invoke(this, EventArgs.Empty);
                }


                if (endThread)
                {
                    break;
                }
            }
            // Cleared only after the loop ends, so StartZeroConfPolling sees a running thread
            // until then.
            ThreadRunning = false;
            Instrumentation.ZeroConfPollingStopped();
        }

        /// <summary>
        /// One-off synchronous probe; it does nothing while the polling thread runs, because that
        /// thread already keeps the list current.
        /// </summary>
        public void ReadZeroConfData()
        {
            if (!ThreadRunning)
            {
                GetZeroConfData();
            }
        }

        /// <summary>
        /// Replaces the stored devices with the probed ones, each as it is, and always raises
        /// the event.
        /// </summary>
        void GetZeroConfData()
        {
            ProbeBonjour();

            lock (LockObject)
            {
                ZeroConfDevices.Clear();
                foreach (var item in TempDevices)
                {
                    ZeroConfDevices.Add(item);
                }
                ZeroConfDevices = ZeroConfDevices.OrderBy(x => x.Id).ToList();
            }
            ZeroConfDevicesChanged?.Invoke(this, EventArgs.Empty);
            return;
        }

        /// <summary>
        /// Results of the latest successful resolve for each service; the probe tasks write them
        /// and the Process methods read them.
        /// </summary>
        IReadOnlyList<IZeroconfHost> evrariaLaserResults;
        IReadOnlyList<IZeroconfHost> evrariaOsResults;

        /// <summary>
        /// Resets TempDevices, runs both resolves concurrently and blocks until both finish, then
        /// builds TempDevices under LockObject. The first service's results must be processed
        /// first, because the second step merges into the devices they created.
        /// </summary>
        void ProbeBonjour()
        {
            TempDevices = new List<ZeroConfDeviceInfo>();

            Task t1 = ProbeForEVRARIALasers();
            Task t2 = ProbeForEVRARIACommandPorts();

            t1.Wait();
            t2.Wait();

            lock (LockObject)
            {
                ProcessEvrariaLaserResults();
                ProcessEvrariaOsResults();
            }
        }

        /// <summary>
        /// If anything in this loop throws, the exception is logged and TempDevices stays the empty
        /// list set by ProbeBonjour. The merge step then finds nothing to update, so the pass ends
        /// with no devices.
        /// </summary>
        void ProcessEvrariaLaserResults()
        {
            try
            {
                List<ZeroConfDeviceInfo> devices = new List<ZeroConfDeviceInfo>();
                foreach (var result in evrariaLaserResults)
                {
                    var dev = new ZeroConfDeviceInfo();
                    dev.Id = result.DisplayName;
                    dev.IpAddressString = result.IPAddress;
                    var serviceObj = result.Services["_ipgos._tcp.local."];
                    // Only the first property set of the service record is read.
                    var props = serviceObj.Properties[0];
                    if (props.ContainsKey("probe-port"))
                    {
                        dev.IpPortString = props["probe-port"];
                    }
                    else
                    {
                        dev.IpPortString = "";
                    }

                    var RsaKey = "";
                    // Concatenates KEY1, KEY2 and so on, stopping at the first missing number,
                    // with each value followed by a newline. Example: KEY1 = ab, KEY2 = cd and no
                    // KEY3 gives ab\ncd\n. With no KEY1 the result is empty, and with KEY1 and
                    // KEY3 only KEY1 is kept.
                    for (int keyNum = 0; ; keyNum++)
                    {
                        var key = "KEY" + (keyNum + 1).ToString();
                        if (!props.ContainsKey(key))
                        {
                            break;
                        }
                        RsaKey += props[key] + "\n";
                    }
                    dev.RsaKey = RsaKey;
                    dev.SupportsBonjour = true;
                    devices.Add(dev);
                }
                TempDevices = devices;
            }
            catch(Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Reads the second service's cmd_port, msg_port, username and key1, key2 and so on, using
        /// the same stop-at-first-gap rule, and copies them onto the first service's device with
        /// the same Id.
        /// </summary>
        void ProcessEvrariaOsResults()
        {
            try
            {
                List<ZeroConfDeviceInfo> devices = new List<ZeroConfDeviceInfo>();
                foreach (var result in evrariaOsResults)
                {
                    var dev = new ZeroConfDeviceInfo();
                    dev.Id = result.DisplayName;
                    dev.MessageIpAddress = result.IPAddress;

                    var serviceObj = result.Services["_ipglaser._tcp.local."];
                    var props = serviceObj.Properties[0];

                    if (props.ContainsKey("cmd_port"))
                    {
                        dev.CommandIpPort = props["cmd_port"];
                    }
                    else
                    {
                        dev.CommandIpPort = "";
                    }

                    if (props.ContainsKey("msg_port"))
                    {
                        dev.MessageIpPort = props["msg_port"];
                    }
                    else
                    {
                        dev.MessageIpPort = "";
                    }

                    if (props.ContainsKey("username"))
                    {
                        dev.UserName = props["username"];
                    }
                    else
                    {
                        dev.UserName = "";
                    }

                    var RsaKey = "";
                    for (int keyNum = 0; ; keyNum++)
                    {
                        var key = "key" + (keyNum + 1).ToString();
                        if (!props.ContainsKey(key))
                        {
                            break;
                        }
                        RsaKey += props[key] + "\n";
                    }
                    dev.RsaKeyLaser = RsaKey;

                    // The TempDevice created by the first probe belongs to the other Bonjour service;
                    // what this probe found is added to it.
                    dev.SupportsBonjour = true;
                    var laserDevice = TempDevices.Find(x => x.Id == dev.Id);
                   
                    // The second Bonjour grab may take places that the first fails to do, so we can't necessarily find the first TempDevice
                    // created above for the second one.  Here we look it up and update if it's there. 
                    if (laserDevice != null)
                    {
                        laserDevice.MessageIpAddress = dev.MessageIpAddress;
                        laserDevice.MessageIpPort = dev.MessageIpPort;
                        laserDevice.CommandIpPort = dev.CommandIpPort;
                        laserDevice.UserName = dev.UserName;
                        laserDevice.RsaKeyLaser = dev.RsaKeyLaser;
                        devices.Add(laserDevice);
                    }
                }
                // TempDevices becomes only the merged devices, so a device must be found by both
                // services to be kept. Example: the first service finds A, B and the second finds
                // B, C, which leaves only B, carrying both sets of fields.
                TempDevices = devices;
            }
            catch (Exception e)
            {
                // On an exception, TempDevices remains the first service's list, possibly with
                // some entries already updated.
                logger.Error(e);
            }
        }

        async Task ProbeForEVRARIALasers()
        {
            try
            {
                string BonjourServiceConstant = "_ipgos._tcp.local.";
                TimeSpan scanTime = new TimeSpan(0, 0, 1);
                int retries = 2;
                int retryDelayMilliseconds = 2000;
                evrariaLaserResults = await ZeroconfResolver.ResolveAsync(BonjourServiceConstant, scanTime, retries, retryDelayMilliseconds);
            }
            catch (Exception e)
            {
                // Errors are only logged. evrariaLaserResults keeps its previous value.
                logger.Error(e);
            }
        }

        async Task ProbeForEVRARIACommandPorts()
        {
            try
            {
                string BonjourServiceConstant = "_ipglaser._tcp.local.";
                // Unlike the first probe, the scan time passed here is a zero TimeSpan.
                TimeSpan scanTime = new TimeSpan();
                int retries = 2;
                int retryDelayMilliseconds = 2000;
                evrariaOsResults = await ZeroconfResolver.ResolveAsync(BonjourServiceConstant, scanTime, retries, retryDelayMilliseconds);
            }
            catch (Exception e)
            {
                // As in the first probe, a failure leaves evrariaOsResults at its previous value.
                logger.Error(e);
            }
        }

        #endregion
    }

    /// <summary>
    /// One discovered device. The first service fills Id, IpAddressString, IpPortString and RsaKey,
    /// and the second fills the message, command-port, user name and RsaKeyLaser fields. RsaKey and
    /// RsaKeyLaser start as null.
    /// </summary>
    public class ZeroConfDeviceInfo
    {
        public string Id { get; set; }
        public string IpAddressString { get; set; } = "";
        public string IpPortString { get; set; } = "";
        public bool SupportsBonjour { get; set; }
        public string RsaKey { get; set; }
        public string MessageIpAddress { get; set; } = "";
        public string MessageIpPort { get; set; } = "";
        public string UserName { get; set; } = "";
        public string RsaKeyLaser { get; set; }
        public string CommandIpAddress { get; set; } = "";
        public string CommandIpPort { get; set; } = "";

        /// <summary>
        /// Compares every property with ==, which compares strings by value. zcdi must not be null.
        /// This overload does not override object.Equals, so collections that use default equality
        /// ignore it.
        /// </summary>
        public bool Equals(ZeroConfDeviceInfo zcdi)
        {
            var results = false;

            if (IpAddressString == zcdi.IpAddressString
                && IpPortString == zcdi.IpPortString
                && Id == zcdi.Id
                && SupportsBonjour == zcdi.SupportsBonjour
                && RsaKey == zcdi.RsaKey
                && MessageIpAddress == zcdi.MessageIpAddress
                && MessageIpPort == zcdi.MessageIpPort
                && UserName == zcdi.UserName
                && RsaKeyLaser == zcdi.RsaKeyLaser
                && CommandIpAddress == zcdi.CommandIpAddress
                && CommandIpPort == zcdi.CommandIpPort)
            {
                results = true;
            }

            return results;
        }
    }
}
