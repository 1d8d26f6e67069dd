/*
 * Drives the remote-control services from outside. Two tests talk to the TCP/IP server over a real
 * socket and check its text replies and their effect on the static OperationParameterRepository.
 * One test hosts the device-status web service and reads Instrumentation flags back through a WCF
 * client. Each test starts its own server on a port from DeviceSimulator.FreePort and stops or
 * closes it in finally, so a failed assertion still releases it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using CommonMethodsLibrary;
using DataAcquisitionLayer.Model;
using WeldMonitorCommonClasses.Model;
using WeldMonitorLibrary.Model;
using WeldMonitorServiceLibrary.Model;
using Xunit;

namespace WeldMonitor.Tests
{
    // The TCP/IP server of the remote-control services, started as the program starts it; its
    // commands reach the static OperationParameterRepository.
    [Collection("OperationParameterRepository")]
    public class RemoteControlTcpTests
    {
        [Fact]
        public void TcpCommandsSetAndClearOperationParameters()
        {
            int port = DeviceSimulator.FreePort();
            var services = new Services { CommonMethods = new CommonMethods(new BusinessLogic()), TcpIpServerEnabled = true, TcpIpServerPort = port };
            services.Start();
            try
            {
                using (var client = new TcpClient("127.0.0.1", port))
                {
                    var stream = client.GetStream();
                    // The repository is cleared after connecting and before the first Set, so rows
                    // left by other tests in the collection cannot turn the expected "True" into
                    // "False".
                    OperationParameterRepository.ClearOperationParameters();
                    Assert.Equal("True", Send(stream, "SetOperationParameter,0,Current,120"));
                    // The repository keeps the first value for a key and sequence number.
                    Assert.Equal("False", Send(stream, "SetOperationParameter,0,Current,999"));
                    Assert.Equal("120", OperationParameterRepository.GetKvp("Current", 0));
                    // An unrecognised command gets a text reply and the same connection keeps
                    // working for the next command.
                    Assert.Equal("Unknown command", Send(stream, "Reset"));
                    Assert.Equal("True", Send(stream, "ClearOperationParameters"));
                    // GetKvp gives an empty string for a key and sequence number that is not
                    // stored.
                    Assert.Equal("", OperationParameterRepository.GetKvp("Current", 0));
                }
            }
            finally
            {
                services.Stop();
            }
        }

        [Fact]
        public void AMalformedCommandDropsTheClientAndTheServerServesTheNext()
        {
            int port = DeviceSimulator.FreePort();
            var services = new Services { CommonMethods = new CommonMethods(new BusinessLogic()), TcpIpServerEnabled = true, TcpIpServerPort = port };
            services.Start();
            try
            {
                using (var client = new TcpClient("127.0.0.1", port))
                {
                    var stream = client.GetStream();
                    // 39 is the byte length of this command, whose sequence number "first" is not
                    // an integer.
                    stream.Write(Encoding.ASCII.GetBytes("SetOperationParameter,first,Current,120"), 0, 39);
                    // A Read of 0 bytes means the server closed the connection without replying.
                    Assert.Equal(0, stream.Read(new byte[64], 0, 64));
                }
                // A fresh client on the same server is answered, so the server went on accepting
                // after dropping the first one.
                using (var client = new TcpClient("127.0.0.1", port))
                {
                    Assert.Equal("Unknown command", Send(client.GetStream(), "Reset"));
                }
            }
            finally
            {
                services.Stop();
            }
        }

        /// <summary>
        /// No terminator is sent. The reply is whatever one Read returns, at most 256 bytes, taken
        /// as the whole answer.
        /// </summary>
        private static string Send(NetworkStream stream, string command)
        {
            var bytes = Encoding.ASCII.GetBytes(command);
            stream.Write(bytes, 0, bytes.Length);
            var reply = new byte[256];
            int count = stream.Read(reply, 0, reply.Length);
            return Encoding.ASCII.GetString(reply, 0, count);
        }
    }

    // Services.Start opens the device-status web service on its fixed port 41234 through a
    // ServiceHost set up with MetadataExporter.PolicyVersion, which Mono's WCF lacks (the start
    // reports "Method not found"); the test hosts the service as that method does, without the
    // metadata behaviour. The status comes from the static Instrumentation that the device
    // layer's tests also change: this collection runs alone.
    [CollectionDefinition("DeviceStatusService", DisableParallelization = true)]
    public class DeviceStatusServiceCollection { }

    /// <summary>
    /// DisableParallelization on this collection keeps the Instrumentation changes from overlapping
    /// with other test collections.
    /// </summary>
    [Collection("DeviceStatusService")]
    public class DeviceStatusServiceTests
    {
        /// <summary>
        /// The client-side contract repeats the service's operation names, since the SOAP action
        /// that selects the operation is built from the contract and operation names.
        /// </summary>
        [ServiceContract]
        public interface IDeviceOnlineOfflineService
        {
            [OperationContract]
            bool GetSftpClientConnectedStatus();

            [OperationContract]
            bool GetDeviceInfoSet();
        }

        [Fact]
        public void DeviceStatusServiceAnswersWhatInstrumentationHolds()
        {
            StaticCallbacks.CommonMethods = new CommonMethods(new BusinessLogic());
            var address = "http://127.0.0.1:" + DeviceSimulator.FreePort() + "/weldmonitor";
            // No endpoint is added, so the host uses its default endpoint for the http base
            // address, which is BasicHttpBinding, and the channel factory uses the same binding.
            var host = new ServiceHost(typeof(DeviceOnlineOfflineService), new Uri(address));
            host.Open();
            var factory = new ChannelFactory<IDeviceOnlineOfflineService>(new BasicHttpBinding(), address);
            try
            {
                var status = factory.CreateChannel();
                // Both flags are flipped between calls, which shows that each call reads
                // Instrumentation at call time rather than once.
                Instrumentation.SftpClientConnected = true;
                Instrumentation.DeviceInfoSet = false;
                Assert.True(status.GetSftpClientConnectedStatus());
                Assert.False(status.GetDeviceInfoSet());

                Instrumentation.SftpClientConnected = false;
                Instrumentation.DeviceInfoSet = true;
                Assert.False(status.GetSftpClientConnectedStatus());
                Assert.True(status.GetDeviceInfoSet());
            }
            finally
            {
                // Abort tears the client down at once without a graceful close, and then the host
                // is closed.
                factory.Abort();
                host.Close();
                // DeviceInfoSet is left true by the test and is static, so it is reset;
                // SftpClientConnected is already false.
                Instrumentation.DeviceInfoSet = false;
            }
        }
    }
}
