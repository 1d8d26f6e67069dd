/*
 * Takes the base-10 logarithm of each value from one upstream scalar provider and offers the
 * results as a scalar provider. SetInputs binds the upstream provider and port name. GetResult
 * starts the calculation if needed, waits for it, and returns the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Operations.Model
{
    class LogConstant : Operation,IScalarProvider,IScalarReader
    {
        internal string portName = "";
        /// <summary>
        /// Only appended to, so repeated DoAction runs add more entries.
        /// </summary>
        private List<double> Results = new List<double>();

        public IScalarProvider ISP { get; set; }

        public override void DoAction()
        {
            try
            {
                List<double> ispResults = ISP.GetResult(portName);
                foreach (double value in ispResults)
                {
                    // For example, 1000 gives 3. Zero gives negative infinity and a negative value
                    // gives NaN, and neither throws, so neither reaches the catch.
                    Results.Add(Math.Log10(value));
                }
            }
            catch (Exception ex)
            {
                ProcessMessage("Error from " + GetType().Name + ".");
                logger.Error(ex);
            }
        }

        /// <summary>
        /// This is a method of the IScalarProvider interface.
        /// </summary>
        public List<double> GetResult(string portName)
        {
            if (!this.HasRun)
            {
                // Starts the calculation when no task exists, then blocks until it completes.
                if (CalculationTask == null) Action();
                CalculationTask.Wait();
            }
            // The same list is returned whatever portName is passed.
            return Results;
        }

        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            if (f2.Inputs.Count != 1)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + f2.Inputs.Count);
            }
            else
            {
                OperationPort port1 = f2.Inputs.FirstOrDefault(x => x.OperationPortId == 0);
                Guid f1Guid = port1.OperationGuid;
                // First throws if fList has no match. The as-cast yields null for a
                // non-IScalarProvider.
                ISP = fList.Where(x => x.OperationGuid == f1Guid).First().Operation as IScalarProvider;
                portName = port1.OperationPortName;
            }
        }
        public override void LoadParameters(Dictionary<string, string> parameters)
        {
        }
    }
}
