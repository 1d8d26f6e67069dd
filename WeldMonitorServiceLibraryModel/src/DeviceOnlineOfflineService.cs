/*
 * Implements the online/offline status contract by forwarding each query straight to the
 * CommonMethods instance held in StaticCallbacks, adding no logic of its own. WCF creates
 * instances of this type from the ServiceHost, so StaticCallbacks.CommonMethods must be assigned
 * (Services.Start does it) before any call arrives.
 */
using WeldMonitorLibrary.Model;

namespace WeldMonitorServiceLibrary.Model
{
    public class DeviceOnlineOfflineService : IDeviceOnlineOfflineService
    {
        /// <summary>
        /// Parameterless so that WCF can construct it from the type passed to ServiceHost.
        /// </summary>
        public DeviceOnlineOfflineService() {}

        public bool GetZeroConfThreadRunning()
        {
            return StaticCallbacks.CommonMethods.GetZeroConfThreadRunning();
        }

        public bool GetDeviceOnlineThreadRunning()
        {
            return StaticCallbacks.CommonMethods.GetDeviceOnlineThreadRunning();
        }

        public string GetDeviceOnlineThreadCheckType()
        {
            return StaticCallbacks.CommonMethods.GetDeviceOnlineThreadCheckType();
        }
    
        public bool GetDeviceIdSet()
        {
            return StaticCallbacks.CommonMethods.GetDeviceIdSet();
        }

        public bool GetDeviceInfoSet()
        {
            return StaticCallbacks.CommonMethods.GetDeviceInfoSet();
        }

        public bool GetDeviceOnlineOfflineStatus()
        {
            return StaticCallbacks.CommonMethods.GetDeviceOnlineOfflineStatus();
        }

        public string GetLogMessage()
        {
            return StaticCallbacks.CommonMethods.GetLogMessage();
        }

        public bool GetSftpClientConnectedStatus()
        {
            return StaticCallbacks.CommonMethods.GetSftpClientConnectedStatus();
        }
    }
}
