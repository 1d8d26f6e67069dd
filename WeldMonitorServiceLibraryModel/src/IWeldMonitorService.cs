using System.ServiceModel;

namespace WeldMonitorServiceLibrary.Model
{
    /// <summary>
    /// Contract for WeldMonitorService, hosted only when WebServiceEnabled, on WebServicePort.
    /// Results come from the shared CommonMethods instance.
    /// </summary>
    [ServiceContract]
    interface IWeldMonitorService
    {
        // Load an operation file.
        [OperationContract]
        string LoadOperation(string operationId);

        // Set a specific parameter in an operation.
        [OperationContract]
        bool SetOperationParameter(int sequenceNumber, string key, string value);

        // Start an operation sequence.
        [OperationContract]
        bool StartOperationSequence();

        // Stop an operation.
        [OperationContract]
        bool StopOperationSequence();

        // clear out all previously entered operation parameters.
        [OperationContract]
        bool ClearOperationParameters();
    }
}
