/*
 * Implements the weld-monitor operations contract by passing each call and its arguments unchanged
 * to StaticCallbacks.CommonMethods and returning that result. It is used both as the WCF service
 * type and directly by CommandProcessor for TCP/IP commands.
 */
using WeldMonitorLibrary.Model;

namespace WeldMonitorServiceLibrary.Model
{
    public class WeldMonitorService : IWeldMonitorService
    {
        /// <summary>
        /// Parameterless so that WCF can create it from its type.
        /// </summary>
        public WeldMonitorService(){}

        public string LoadOperation(string operationId)
        {
            return StaticCallbacks.CommonMethods.LoadOpsFile(operationId);
        }

        public bool SetOperationParameter(int sequenceNumber, string key, string value)
        {
            return StaticCallbacks.CommonMethods.SetOperationParameter(sequenceNumber, key, value);
        }

        public bool StartOperationSequence()
        {
            return StaticCallbacks.CommonMethods.StartOperationSequence();
        }

        public bool StopOperationSequence()
        {
            return StaticCallbacks.CommonMethods.StopOperationSequence();
        }

        public bool ClearOperationParameters()
        {
            return StaticCallbacks.CommonMethods.ClearOperationParameters();
        }
    }
}
