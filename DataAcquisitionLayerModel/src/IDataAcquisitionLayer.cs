using System;
using System.Collections.Generic;

namespace DataAcquisitionLayer.Model
{
    /// <summary>
    /// All events are plain EventHandler with no payload, so listeners read state such as
    /// IsDeviceOnline, DeviceId or AvailableDeviceNames from this object.
    /// </summary>
    public interface IDataAcquisitionLayer : IDisposable
    {
        bool IsDeviceOnline { get; }        // this is the online status of the device reported from the GetOnlineStatus worker thread
        List<string> AvailableDataAcquisitionChannelNames { get; set; }     // this contain the available channel names reported from the GetOnlineStatus worker thread

        DataAcquisitionParameters DataAcquisitionParameters { get; set; }   // this is the set of data acquisition parameters complete or incomplete


        event EventHandler DeviceOnlineStatusChanged;
        event EventHandler DataAcquisitionStarted;
        event EventHandler HeaderReceived;
        event EventHandler DataReceived;
        event EventHandler EndOfSample;
        event EventHandler DataAcquisitionStopped;
        event EventHandler DataAcquisitionError;
        event EventHandler DeviceNameListChanged;

        void StartDataAcquisition();
        void StopDataAcquisition();
        void Signal(bool onOff);
        void SetDevice(string deviceId);
        void SetDevice(string deviceId, string ipAddress, string ipPort);
        bool AreDeviceSettingsEqual(string deviceId, string ipAddress, string ipPort);
        void ClearDevice();

        string DeviceId { get; set; }
        List<string> AvailableDeviceNames { get; set; }
    }
}
