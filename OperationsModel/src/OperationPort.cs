/*
 * Links a node's input or output to another node through that node's Guid, a port id and a port
 * name.
 */
using System;

namespace Operations.Model
{
    public class OperationPort
    {
        public Guid OperationGuid { get; set; }
        public ExecutableOperationData OperationData { get; set; }
        public int OperationPortId { get; set; }
        public string OperationPortName { get; set; }


    }
}
