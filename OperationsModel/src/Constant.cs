using System;
using System.Collections.Generic;
using System.Linq;

namespace Operations.Model
{
    /// <summary>
    /// This is used solely to provide a constant to other operations.
    /// </summary>
    class Constant : Operation,IReceiver,IScalarProvider
    {
        // We do not need Results because the constant is returned as a constant not a computed value.
        
        private List<double> localResults = new List<double>();

        public double TheConstant { get; set; }

        public override void DoAction()
        {
            // Each run appends, so repeated runs yield several copies of the constant.
            localResults.Add(TheConstant);
        }

        /// <summary>
        /// This is a method of the IScalarProvider interface.
        /// </summary>
        public List<double> GetResult(string portName)
        {
            if (!this.HasRun)
            {
                // Runs on demand, letting consumers read the constant before the step is
                // scheduled.
                if(CalculationTask == null) Action();
                CalculationTask.Wait();
            }
            return localResults;
        }

        /// <summary>
        /// Constants have no inputs.
        /// </summary>
        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            
        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            if (parameters.ContainsKey("Constant"))
                TheConstant = Convert.ToDouble(parameters["Constant"]);
            else
            {
                // NaN marks a missing constant so downstream arithmetic yields NaN instead of a
                // plausible number.
                TheConstant = Double.NaN;
                ProcessMessage("Error from " + GetType().Name + ".  Parameter \"Constant\" does not exist.");
            }
        }
    }
}
