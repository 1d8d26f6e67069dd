/*
 * Contract for a device's network interface: its address, data and message ports and online state,
 * and the RingBuffer and AutoResetEvent shared with a reader of incoming data. It also covers
 * starting and stopping reads, and connecting a signal interface and switching it on or off.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace DataAcquisitionLayer.Model
{
    public interface IHardwareInterface
    {
        event EventHandler DeviceOnlineStatusChanged;
        event EventHandler DataAcquisitionError;

        IPAddress IpAddress { get; set; }

        DataAcquisitionParameters DataAcquisitionParameters { get; set; }

        int DataAcquisitionPort { get; set; }
        int MessagePort { get; set; }
        bool IsOnline { get; set; }
        RingBuffer RingBuffer { get; set; }

        AutoResetEvent ResetEvent { get; set; }
        List<string> AvailableChannelNames { get; set; }

        void CheckIsOnline();
        void InitializeDataAcquisition();
        void StartReadData();
        void StopReadData();
        void ConnectSignalInterface();
        void DisconnectSignalInterface();
        void Signal(bool onOff);
    }
}
