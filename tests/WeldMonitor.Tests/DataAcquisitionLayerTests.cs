/*
 * Exercises the acquisition layer end to end: DeviceSimulator serves sample blocks over TCP on
 * loopback, MdnsTestResponder announces services on the shared multicast group, and each test
 * watches the layer's events and properties. Record subscribes before anything starts, so the
 * sequence is captured from its first event. Events arrive on other threads, so the tests poll
 * with WaitUntil rather than asserting at once. The mDNS tests use names suffixed with the process
 * id so that concurrent runs on one machine do not see each other's devices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DataAcquisitionLayer.Model;
using WeldMonitorCommonClasses.Model;
using Xunit;

namespace WeldMonitor.Tests
{
    /// <summary>
    /// DataAcquisitionLayerModel's device layer as the program's start uses it, with device simulators on
    /// 127.0.0.1 and mDNS responders on this machine (multicast route on lo, see .ci/run).
    /// </summary>
    [Collection("DataAcquisitionLayer")]
    public class DataAcquisitionLayerTests
    {
        [Fact]
        public void AcquiresTwoSamplesInOrderAndDecodesTheirChannels()
        {
            // Three readings for the first sample and two for the second; each reading is two
            // analog words followed by the digital word, the order Sample writes them.
            var readings = new[]
            {
                new[] { new ushort[] { 100, 200, 1 }, new ushort[] { 101, 201, 0 }, new ushort[] { 102, 202, 1 } },
                new[] { new ushort[] { 300, 400, 0 }, new ushort[] { 301, 401, 1 } },
            };
            var names = new[] { "Current", "Voltage" };
            // Every connection gets both blocks 300 ms apart, so one connection yields two samples
            // in order.
            using (var device = new DeviceSimulator(0, DeviceSimulator.Sample(names, "Trigger", readings[0]),
                DeviceSimulator.Sample(names, "Trigger", readings[1])))
            using (var dal = new DataAcquisitionLayer.Model.DataAcquisitionLayer())
            {
                // Attached before StartDataAcquisition so that "Started" is the first entry.
                var events = Record(dal);
                var samples = new List<Samplev1>();
                // Collecting samples in arrival order lets samples[k] be checked against
                // readings[k].
                dal.HeaderReceived += (s, e) => samples.Add(((DataAcquisitionEventArgs)e).Sample);

                dal.SetDevice("Simulator", "127.0.0.1", device.Port.ToString());
                dal.StartDataAcquisition();
                // Stop only after both End events, so "Stopped" is expected as the last entry.
                Assert.True(WaitUntil(() => Count(events, "End") == 2, 10));
                dal.StopDataAcquisition();

                // Data appears once per sample because Record collapses consecutive Data events.
                Assert.Equal(new[] { "Started", "Header", "Data", "End", "Started", "Header", "Data", "End", "Stopped" }, events);
                for (int k = 0; k < 2; k++)
                {
                    Assert.Equal(names, samples[k].ChannelData.Select(c => c.Channel.Id));
                    Assert.Equal("Trigger", samples[k].DigitalChannelData[0].Channels[0].Id);
                    object digital = samples[k].DigitalChannelData[0].Data;
                    for (int i = 0; i < readings[k].Length; i++)
                    {
                        // Sample writes scale 0.5 and offset 0 in each channel header, so a raw
                        // 100 is expected as 50f.
                        Assert.Equal(readings[k][i][0] * 0.5f, samples[k].ChannelData[0].GetScaledValue(i));
                        Assert.Equal(readings[k][i][1] * 0.5f, samples[k].ChannelData[1].GetScaledValue(i));
                        // The digital channel's data is expected as a ushort[] holding the third
                        // word of each reading.
                        Assert.Equal(readings[k][i][2], ((ushort[])digital)[i]);
                    }
                }
            }
        }

        // Before a device is picked the layer has none: a start and a settings check return.
        [Fact]
        public void WithoutADeviceStartDoesNothingAndNoSettingsMatch()
        {
            using (var dal = new DataAcquisitionLayer.Model.DataAcquisitionLayer())
            {
                dal.StartDataAcquisition();
                // With no device picked, no settings compare equal, not even an empty name with a
                // valid address and port.
                Assert.False(dal.AreDeviceSettingsEqual("", "127.0.0.1", "5000"));
            }
        }

        [Fact]
        public void MalformedChannelHeaderEndsInTheLayersErrorPath()
        {
            var bad = DeviceSimulator.Sample(new[] { "Current" }, "Trigger", new[] { new ushort[] { 1, 0 } });
            // Bytes 36 to 39 are the first channel header's size field, since the sample header is
            // 36 bytes; 2 is smaller than that 4-byte field itself.
            BitConverter.GetBytes(2u).CopyTo(bad, 36);   // channel header size 2: less than its own size field
            using (var device = new DeviceSimulator(0, bad))
            using (var dal = new DataAcquisitionLayer.Model.DataAcquisitionLayer())
            {
                var events = Record(dal);

                dal.SetDevice("Simulator", "127.0.0.1", device.Port.ToString());
                dal.StartDataAcquisition();
                Assert.True(WaitUntil(() => Count(events, "Error") == 1, 10));
                dal.StopDataAcquisition();

                // The sample header still parses, so Header comes before Error, and neither Data
                // nor End follows.
                Assert.Equal(new[] { "Started", "Header", "Error", "Stopped" }, events);
            }
        }

        [Fact]
        public void DeviceIsOfflineUntilSomethingListensOnItsPort()
        {
            // FreePort releases the port again, so connections to it fail until a simulator starts
            // on it.
            int port = DeviceSimulator.FreePort();
            using (var dal = new DataAcquisitionLayer.Model.DataAcquisitionLayer())
            {
                int changes = 0;
                dal.DeviceOnlineStatusChanged += (s, e) => Interlocked.Increment(ref changes);

                dal.SetDevice("Simulator", "127.0.0.1", port.ToString());
                Thread.Sleep(1500);   // longer than one pass of the online checker
                Assert.False(dal.IsDeviceOnline);
                // The device starts out offline, so staying offline raises no change event.
                Assert.Equal(0, changes);

                using (new DeviceSimulator(port))
                {
                    // Exactly one change is expected once something accepts connections on the
                    // port.
                    Assert.True(WaitUntil(() => changes == 1, 10));
                    Assert.True(dal.IsDeviceOnline);
                }
            }
        }

        // mDNS is shared by every process on the machine: the names are this run's own.
        static readonly string Laser01 = "Laser01-" + System.Diagnostics.Process.GetCurrentProcess().Id;
        static readonly string Laser02 = "Laser02-" + System.Diagnostics.Process.GetCurrentProcess().Id;

        [Fact]
        public void ListsTheDeviceAnnouncedByMdnsAndPicksIt()
        {
            // The data port is announced as probe-port in the _ipgos service and the message port
            // as msg_port in the _ipglaser service, both under the same instance name.
            using (var data = new DeviceSimulator(0))
            using (var messages = new DeviceSimulator(0))
            using (new MdnsTestResponder("_ipgos._tcp.local", Laser01, 22, "probe-port=" + data.Port))
            using (new MdnsTestResponder("_ipglaser._tcp.local", Laser01, 22, "msg_port=" + messages.Port, "username=laser"))
            using (var dal = new DataAcquisitionLayer.Model.DataAcquisitionLayer())
            {
                var listed = new ManualResetEventSlim();
                // The list can change several times before this run's device appears, so only a
                // list containing Laser01 releases the wait.
                dal.DeviceNameListChanged += (s, e) => { if (dal.AvailableDeviceNames.Contains(Laser01)) listed.Set(); };

                Assert.True(listed.Wait(TimeSpan.FromSeconds(15)));
                // Discovered names come first and "Other" is expected as the last entry.
                Assert.Equal("Other", dal.AvailableDeviceNames.Last());

                dal.SetDevice(Laser01);
                Assert.Equal(Laser01, dal.DeviceId);
                // Online right away, because the announced probe-port is the listening data
                // simulator.
                Assert.True(dal.IsDeviceOnline);
            }
        }

        static readonly string Laser03 = "Laser03-" + System.Diagnostics.Process.GetCurrentProcess().Id;

        [Fact]
        public void ANameNotYetAnnouncedDropsTheEarlierDeviceAndIsSetOnceAnnounced()
        {
            using (var data = new DeviceSimulator(0))
            using (var messages = new DeviceSimulator(0))
            using (var dal = new DataAcquisitionLayer.Model.DataAcquisitionLayer())
            {
                dal.SetDevice("Simulator", "127.0.0.1", data.Port.ToString());
                // A reachable device is set first so the next step can show that it is dropped.
                Assert.True(WaitUntil(() => dal.IsDeviceOnline, 10));

                dal.SetDevice(Laser03);
                Assert.Equal(Laser03, dal.DeviceId);
                // Picking a name that no responder announces yet changes DeviceId at once and
                // leaves the layer offline.
                Assert.False(dal.IsDeviceOnline);

                using (new MdnsTestResponder("_ipgos._tcp.local", Laser03, 22, "probe-port=" + data.Port))
                using (new MdnsTestResponder("_ipglaser._tcp.local", Laser03, 22, "msg_port=" + messages.Port, "username=laser"))
                {
                    // The generous limit allows for browse passes until both announcements have
                    // been heard.
                    Assert.True(WaitUntil(() => dal.IsDeviceOnline, 20));
                    Assert.Equal(Laser03, dal.DeviceId);
                }
            }
        }

        [Fact]
        public void MergedDeviceInfoKeepsTheTxtValuesOfBothServices()
        {
            // KEY1 and key1 differ only in case and live in different services; the expected
            // values below keep them apart.
            using (new MdnsTestResponder("_ipgos._tcp.local", Laser02, 22, "probe-port=5000", "KEY1=a", "KEY2=b"))
            using (new MdnsTestResponder("_ipglaser._tcp.local", Laser02, 22, "msg_port=5001", "cmd_port=5002", "username=laser", "key1=c"))
            {
                var devices = new EVRARIAZeroConfDevices();
                devices.ReadZeroConfData();
                // A second read must not produce a second entry for the same name.
                devices.ReadZeroConfData();
                Assert.Single(devices.GetDeviceNames(), Laser02);
                var info = devices.GetDeviceInfo(Laser02);

                Assert.Equal(new[] { "127.0.0.1", "5000", "a\nb\n", "127.0.0.1", "5001", "5002", "laser", "c\n" },
                    new[] { info.IpAddressString, info.IpPortString, info.RsaKey, info.MessageIpAddress, info.MessageIpPort,
                        info.CommandIpPort, info.UserName, info.RsaKeyLaser });
            }
        }

        /// <summary>Names of the layer's events in the order they arrive; a run of DataReceived counts once.</summary>
        static List<string> Record(IDataAcquisitionLayer dal)
        {
            var events = new List<string>();
            // Each call returns a handler bound to one event name.
            EventHandler add(string name) => (s, e) =>
            {
                // Handlers run on the layer's threads while the test reads the list, so writes and
                // Count share this lock.
                lock (events)
                {
                    // Consecutive Data events collapse: Data, Data, End is recorded as Data, End.
                    if (name != "Data" || events.LastOrDefault() != "Data") { events.Add(name); }
                }
            };
            dal.DataAcquisitionStarted += add("Started");
            dal.HeaderReceived += add("Header");
            dal.DataReceived += add("Data");
            dal.EndOfSample += add("End");
            dal.DataAcquisitionStopped += add("Stopped");
            dal.DataAcquisitionError += add("Error");
            return events;
        }

        static int Count(List<string> events, string name)
        {
            // Locks the same list object the handlers lock.
            lock (events) { return events.Count(x => x == name); }
        }

        static bool WaitUntil(Func<bool> condition, int seconds)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            // The condition is checked before any sleep, so one already true returns at once.
            while (!condition())
            {
                // After the deadline the condition is not tried again; the caller asserts on
                // false.
                if (DateTime.UtcNow > end) { return false; }
                Thread.Sleep(50);
            }
            return true;
        }
    }
}
