namespace OperationsCommon.Model.HelperObjects
{
    /// <summary>
    /// Input port ids of an operation block, as stored in OperationPort.OperationPortId (port 0 first).
    /// </summary>
    public enum InputPortIds
    {
        Input1,
        Input2,
        Input3,
    }
}
