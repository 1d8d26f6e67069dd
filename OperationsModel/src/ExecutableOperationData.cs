/*
 * Describes one node of an operation graph. It holds the receiver to run, input and output ports
 * that point to other nodes by Guid, string parameters, and owned connector ports.
 */
using System;
using System.Collections.Generic;
using OperationsCommon.Model;

namespace Operations.Model
{
    public class ExecutableOperationData
    {
        public IReceiver Operation { get; set; }

        /// <summary>
        /// Each new instance gets a fresh Guid unless one is assigned. SetInputs methods find
        /// upstream nodes by matching this value.
        /// </summary>
        public Guid OperationGuid { get; set; } = Guid.NewGuid();

        public List<OperationPort> Inputs { get; set; } = new List<OperationPort>();

        public List<OperationPort> Outputs { get; set; } = new List<OperationPort>();

        public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();

        public List<OwnedConnectorPort> OwnedPorts { get; set; } = new List<OwnedConnectorPort>();

        ~ExecutableOperationData()
        {
        }
    }

}
