/*
 * Negates each element of an upstream boolean result, so [true, false, true] becomes [false, true,
 * false]. SetInputs links port 0, DoAction fills the stored array on the node's task, and
 * GetResult waits for that task before returning the array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Operations.Model
{
    internal class Invert : Operation, IBooleanResultProvider
    {
        public IBooleanResultProvider IBRP { get; set; }

        private bool[] results;

        public override void DoAction()
        {
            try
            {
                // An empty upstream result gives an empty array. A missing input throws here and
                // is logged, leaving results unset so that GetResult returns null.
                int length = IBRP.GetResult().Length;
                results = new bool[length];
                for (int i = 0; i < length; i++)
                {
                    results[i] = !IBRP.GetResult()[i];
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        public bool[] GetResult()
        {
            if (!HasRun)
            {
                if (CalculationTask == null)
                {
                    Action();
                }
                CalculationTask.Wait();
            }
            return results;
        }

        public override void SetInputs(ExecutableOperationData f, List<ExecutableOperationData> fList)
        {
            if (f.Inputs.Count == 0)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + f.Inputs.Count);
                return;
            }

            Guid fGuid = f.Inputs.FirstOrDefault(x => x.OperationPortId == 0).OperationGuid;
            IBRP = fList.Where(x => x.OperationGuid == fGuid).First().Operation as IBooleanResultProvider;
        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {

        }
    }
}
