/*
 * Declares the WCF service contract for device and connection status queries; each operation takes
 * no arguments and returns either a flag or a text value.
 */
using System.ServiceModel;

namespace WeldMonitorServiceLibrary.Model
{
    [ServiceContract]
    interface IDeviceOnlineOfflineService
    {
        [OperationContract]
        bool GetZeroConfThreadRunning();

        [OperationContract]
        bool GetDeviceOnlineThreadRunning();

        [OperationContract]
        string GetDeviceOnlineThreadCheckType();

        [OperationContract]
        bool GetDeviceIdSet();

        [OperationContract]
        bool GetDeviceInfoSet();

        [OperationContract]
        bool GetDeviceOnlineOfflineStatus();

        [OperationContract]
        string GetLogMessage();

        [OperationContract]
        bool GetSftpClientConnectedStatus();
    }
}
