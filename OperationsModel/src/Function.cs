/*
 * Describes one node of the operation graph: its receiver, a GUID the operations use to find it in
 * the node list, its input and output links, and its named parameters.
 */
using System;
using System.Collections.Generic;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    public class Function
    {
        public IReceiver Rec { get; set; }

        public Guid FGuid { get; set; } = Guid.NewGuid();
        public List<Function> Inputs { get; set; } = new List<Function>();
        /// <summary>
        /// Parallel to Inputs: entry i is the slot number of Inputs[i], which the operations look
        /// up with IndexOf.
        /// </summary>
        public List<int> InputFunctionId { get; set; } = new List<int>();
        public List<Function> Outputs { get; set; } = new List<Function>();
        public List<int> OutputFunctionId { get; set; } = new List<int>();
        public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();
        public List<IReceiver> InputFunctions { get; set; } = new List<IReceiver>();
    }
}
