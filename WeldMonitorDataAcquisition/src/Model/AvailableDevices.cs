/*
 * Keeps a sorted list of lasers discovered over Zeroconf (mDNS) and copies a discovered device's
 * addresses, ports and keys onto a Device by Id. Each probe round first resolves one service type
 * into TempDevices, then resolves a second service type and merges its fields into the TempDevices
 * records with the same Id. The result is reconciled into ZeroConfDevices under LockObject, and
 * ZeroConfDevicesChanged is raised when entries were removed, replaced or added. Start repeats
 * these rounds on a background thread, InitializeConnectedDevices runs a single round, and Stop
 * sets endThread and aborts the thread.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Zeroconf;

using NLog;
using System.Linq;
using System.Net;
using Operations.Interfaces;
using Operations.Data;
using Operations.Data.Concrete;

namespace WeldMonitorDataAcquisition.Model
{
    public class AvailableDevices
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Sorted by Id after every change, and read or replaced only while LockObject is held; the
        /// sort assigns a new list object to this property.
        /// </summary>
        private List<ZeroConfDeviceInfo> ZeroConfDevices { get; set; } = new List<ZeroConfDeviceInfo>();
        /// <summary>
        /// Guards ZeroConfDevices during reconcile, lookup and name listing; the probes write
        /// TempDevices without taking it.
        /// </summary>
        public object LockObject { get; set; } = new object();
        public int ZeroConfDataRequestInterval { get; set; } = 1000;
        public Thread GetConnectedDevicesThread;
        public event EventHandler ZeroConfDevicesChanged;

        /// <summary>
        /// Holds the latest successful laser probe result. It is replaced as a whole on success and
        /// left as it was when the probe throws, so the previous round's devices carry over a
        /// failed probe.
        /// </summary>
        private List<ZeroConfDeviceInfo> TempDevices = new List<ZeroConfDeviceInfo>();
        /// <summary>
        /// Checked only at the end of a loop round, so a round already running finishes before the
        /// loop exits unless the thread is aborted.
        /// </summary>
        public bool endThread = false;
        public void Stop()
        {
            logger.Info("Stopped get Bonjour data thread");
            endThread = true;

            if (GetConnectedDevicesThread != null)
            {
                if (GetConnectedDevicesThread.IsAlive)
                {
                    // Ends the thread at once, even mid-round, rather than waiting for the loop to
                    // see endThread.
                    GetConnectedDevicesThread.Abort();
                }
                // Clearing the reference lets a later Start create a fresh thread.
                GetConnectedDevicesThread = null;
            }
        }

        public void Start()
        {
            // A non-null thread reference counts as started, so a second Start does nothing until
            // Stop clears it.
            if (GetConnectedDevicesThread != null)
            {
                //Already started
            }
            else
            {

                endThread = false;

                GetConnectedDevicesThread = new Thread(async () =>
                                            {
                                                // There is no sleep between rounds; each round lasts
                                                // as long as the two resolver calls take.
                                                while (true)
                                                {
                                                    // Order matters: the command-port probe merges into
                                                    // the records in TempDevices, so the laser probe
                                                    // must refresh them first.
                                                    await ProbeForEVRARIALasers();
                                                    await ProbeForEVRARIACommandPorts();

                                                    bool listChanged = false;
                                                    lock (LockObject)
                                                    {   // anything missing from ZeroConfDevices remove
                                                        // Devices no longer advertised are dropped. If the
                                                        // laser probe failed on its first run, TempDevices
                                                        // is still empty.
                                                        int count = ZeroConfDevices.RemoveAll(x => !TempDevices.Exists(x1 => x.Id == x1.Id));
                                                        if (count > 0)
                                                        {
                                                            listChanged = true;
                                                        }

                                                        // anything in ZeroConfDevices, but has changed so update
                                                        // anything in devicesFromDataService but not in ZeroConfDevices add
                                                        foreach (var dev in TempDevices)
                                                        {
                                                            // Matches on Id (the host's DisplayName). When
                                                            // ZeroConfDeviceInfo.Equals reports a difference,
                                                            // the new object replaces the old one instead of the
                                                            // old one being edited.
                                                            var zcDev = ZeroConfDevices?.FirstOrDefault(x => x.Id == dev.Id);
                                                            if (zcDev != null)
                                                            {
                                                                if (!zcDev.Equals(dev))
                                                                {
                                                                    ZeroConfDevices[ZeroConfDevices.IndexOf(zcDev)] = dev;
                                                                    listChanged = true;
                                                                }
                                                            }
                                                            else
                                                            {   // add if missing
                                                                ZeroConfDevices.Add(dev);
                                                                listChanged = true;
                                                            }
                                                        }

                                                        // final sanity check, in case "something" went wrong
                                                        if (listChanged)
                                                        {
                                                            // Sorting happens only when something changed, and
                                                            // OrderBy produces a new list that replaces the old
                                                            // one.
                                                            ZeroConfDevices = ZeroConfDevices.OrderBy(x => x.Id).ToList();
                                                        }
                                                    }
                                                    // fire the event if the list changed
                                                    if (listChanged)
                                                    {
                                                        // Raised outside the lock, on whichever thread
                                                        // finished the round, so a handler can call
                                                        // GetDeviceNames or GetDeviceInfo without blocking
                                                        // on LockObject.
                                                        ZeroConfDevicesChanged?.Invoke(this, EventArgs.Empty);
                                                    }

                                                    if (endThread) break;

                                                    if (endThread)
                                                        break;
                                                }
                                            }
                                            );

                GetConnectedDevicesThread.Priority = ThreadPriority.BelowNormal;
                GetConnectedDevicesThread.Start();

                logger.Info("Started get Bonjour data thread");
            }
        }

        /// <summary>
        /// As async void it cannot be awaited and its exceptions don't reach the caller; the event
        /// marks completion. It adds every TempDevices entry without checking for Ids already in
        /// the list.
        /// </summary>
        public async void InitializeConnectedDevices()
        {
            await ProbeForEVRARIALasers();
            await ProbeForEVRARIACommandPorts();

            lock (LockObject)
            {
                // anything in devicesFromDataService add
                foreach (var dev in TempDevices)
                {
                    ZeroConfDevices.Add(dev);
                }

                // final sanity check, in case "something" went wrong
                ZeroConfDevices = ZeroConfDevices.OrderBy(x => x.Id).ToList();

            }
            // fire the event
            ZeroConfDevicesChanged?.Invoke(this, EventArgs.Empty);
        }

        public async Task ProbeForEVRARIALasers()
        {

            try
            {
                List<ZeroConfDeviceInfo> devList = new List<ZeroConfDeviceInfo>();
                // Scans with a 1-second timeout and passes retries 2 and a 2000 ms retry delay to
                // the resolver.
                var results = await ZeroconfResolver.ResolveAsync("_ipgos._tcp.local.", TimeSpan.FromSeconds(1), retries: 2, retryDelayMilliseconds: 2000);
                foreach (var host in results)
                {
                    ZeroConfDeviceInfo dev = new ZeroConfDeviceInfo();
                    // This Id is the key used by the command-port merge, the reconcile and
                    // GetDeviceInfo.
                    dev.Id = host.DisplayName;
                    dev.IpAddressString = host.IPAddress;
                    var service = host.Services["_ipgos._tcp.local."];

                    // Reads only the first TXT property set of the service.
                    var dict = service.Properties[0];
                    if (dict.ContainsKey("probe-port"))
                    {
                        dev.IpPortString = dict["probe-port"];
                    }
                    else
                    {
                        dev.IpPortString = "";
                    }

                    // Concatenates the values of KEY1, KEY2, … in order, each followed by a
                    // newline, and stops at the first missing index. For example, KEY1 and KEY2
                    // present with KEY3 missing gives "v1\nv2\n"; with no KEY1 the key is empty.
                    string rsaKey = "";
                    int i = 0;
                    while (true)
                    {
                        string key = "KEY" + (++i).ToString();
                        if (!dict.ContainsKey(key)) break;

                        rsaKey += dict[key] + "\n";
                    }
                    dev.RsaKey = rsaKey;
                    dev.SupportsBonjour = true;

                    devList.Add(dev);
                }
                // Assigned only after every host parsed, so an exception on any host keeps the
                // previous list.
                TempDevices = devList;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        public async Task ProbeForEVRARIACommandPorts()
        {

            try
            {
                // Uses the resolver's default timing, unlike the laser probe above.
                var results = await ZeroconfResolver.ResolveAsync("_ipglaser._tcp.local.");
                foreach (var host in results)
                {
                    ZeroConfDeviceInfo dev = new ZeroConfDeviceInfo();
                    dev.Id = host.DisplayName;
                    dev.MessageIpAddress = host.IPAddress;
                    var service = host.Services["_ipglaser._tcp.local."];
                    var dict = service.Properties[0];

                    if (dict.ContainsKey("cmd_port"))
                    {
                        dev.CommandIpPort = dict["cmd_port"];
                    }
                    else
                    {
                        dev.CommandIpPort = "";
                    }

                    if (dict.ContainsKey("msg_port"))
                    {
                        dev.MessageIpPort = dict["msg_port"];
                    }
                    else
                    {
                        dev.MessageIpPort = "";
                    }

                    if (dict.ContainsKey("username"))
                    {
                        dev.UserName = dict["username"];
                    }
                    else
                    {
                        dev.UserName = "";
                    }

                    int i = 0;
                    string key = "";
                    string keyString = "";
                    while (true)
                    {
                        // Same concatenation rule as the laser key, but with lowercase names key1,
                        // key2, …
                        key = "key" + (++i).ToString();
                        if (!dict.ContainsKey(key)) break;

                        keyString += dict[key] + "\n";
                    }
                    dev.RsaKeyLaser = keyString;
                    dev.SupportsBonjour = true;

                    // Finds nothing if TempDevices is empty because no laser probe has succeeded yet.
                    ZeroConfDeviceInfo zCDev = TempDevices.Find(x => x.Id == dev.Id);

                    // A command-port host with no matching laser record is discarded, because its
                    // data is stored only as fields on that record. CommandIpAddress is not set
                    // here.
                    if (zCDev != null)
                    {
                        zCDev.MessageIpAddress = dev.MessageIpAddress;
                        zCDev.MessageIpPort = dev.MessageIpPort;
                        zCDev.CommandIpPort = dev.CommandIpPort;
                        zCDev.UserName = dev.UserName;
                        zCDev.RsaKeyLaser = dev.RsaKeyLaser;
                    }
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Copies the fields of the discovered entry whose Id matches onto device. When no entry
        /// matches, as for "Other", device is left unchanged.
        /// </summary>
        public void GetDeviceInfo(Device device)
        {
            lock (LockObject)
            {
                var dev = ZeroConfDevices?.FirstOrDefault(x => x.Id == device.Id);
                if (dev != null)
                {
                    device.IpAddressString = dev.IpAddressString;
                    device.IpPortString = dev.IpPortString;
                    device.SupportsBonjour = dev.SupportsBonjour;
                    device.RsaKey = dev.RsaKey;

                    device.MessageIpAddress = dev.MessageIpAddress;
                    device.MessageIpPort = dev.MessageIpPort;
                    device.CommandIpAddress = dev.CommandIpAddress;
                    device.CommandIpPort = dev.CommandIpPort;
                    device.UserName = dev.UserName;
                    device.RsaKeyLaser = dev.RsaKeyLaser;
                }
            }
        }

        public List<string> GetDeviceNames()
        {
            List<string> devs = new List<string>();
            lock (LockObject)
            {
                foreach (var dev in ZeroConfDevices)
                {
                    devs.Add(dev.Id);
                }
                // "Other" is always appended after the sorted Ids, so the list is never empty.
                devs.Add("Other");
            }
            return devs;
        }
    }
}
