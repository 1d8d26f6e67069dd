/*
 * Contract for one TCP endpoint, implemented by TcpIpInterface: reachability checks, a kept
 * connection for Write, and a background reader that fills RingBuffer and signals ResetEvent.
 */
using System;
using System.Net;
using System.Threading;

namespace DataAcquisitionLayer.Model
{
    internal interface ITcpIpInterface
    {
        event EventHandler DataAcquisitionError;

        IPAddress IpAddress { get; set; }
        int Port { get; set; }
        bool IsOnline { get; set; }
        RingBuffer RingBuffer { get; set; }
        AutoResetEvent ResetEvent { get; set; }
        bool DataAcquisitionInProgress { get; }

        bool PingDevice();
        void CheckIsOnline();
        void Connect();
        void Disconnect();
        void Write(byte[] bytes);
        void StartReadData();
        void StopReadData();
    }
}
