/*
 * Combines two upstream boolean results element by element with AND, OR or XOR, chosen by the
 * LogicFunction parameter. SetInputs wires port 0 to the first input and port 1 to the second.
 * GetResult starts this node's task or waits for it before returning the stored array. Each
 * upstream GetResult also waits on its own task, so the calls inside DoAction make the upstream
 * nodes run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Operations.Model
{
    public class Logic : Operation, IBooleanResultProvider
    {
        public IBooleanResultProvider IBRP1 { get; set; }
        public IBooleanResultProvider IBRP2 { get; set; }
        public string LogicFunction { get; set; }

        private bool[] results;

        public override void DoAction()
        {
            try
            {
                // The length is that of the shorter input and extra elements are dropped, so
                // inputs of 5 and 3 elements give 3 results.
                int length = (IBRP1.GetResult().Length > IBRP2.GetResult().Length) ? IBRP2.GetResult().Length : IBRP1.GetResult().Length;
                results = new bool[length];
                for (int i = 0; i < length; i++)
                {
                    // The match is case-sensitive. An unrecognised or null function leaves every
                    // element at the array default of false and raises no error.
                    switch (LogicFunction)
                    {
                        case "AND":
                            // AND and OR skip reading the second input when the first input
                            // already decides the element.
                            if (IBRP1.GetResult()[i])
                            {
                                results[i] = IBRP2.GetResult()[i];
                            }
                            else
                            {
                                results[i] = false;
                            }
                            break;

                        case "OR":
                            if (IBRP1.GetResult()[i])
                            {
                                results[i] = true;
                            }
                            else
                            {
                                results[i] = IBRP2.GetResult()[i];
                            }
                            break;

                        case "XOR":
                            results[i] = IBRP1.GetResult()[i] ^ IBRP2.GetResult()[i];
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Each cause the catch can detect is reported before the generic calculation
                // error, so a single null input yields two messages.
                string className = GetType().Name;
                if (IBRP1 == null)
                {
                    ProcessMessage(className + ".  Input 1 is null.");
                }
                if (IBRP2 == null)
                {
                    ProcessMessage(className + ".  Input 2 is null.");
                }
                if (string.IsNullOrEmpty(LogicFunction))
                {
                    ProcessMessage(className + ".  Logic function not specified.");
                }
                ProcessMessage(className + ".  Calculation error.");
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
            // Exactly two inputs are required. Any other count is reported and leaves both inputs
            // null, which makes DoAction fail and report them.
            if (f.Inputs.Count != 2)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + f.Inputs.Count);
                return;
            }

            Guid fGuid = f.Inputs.FirstOrDefault(x => x.OperationPortId == 0).OperationGuid;
            IBRP1 = fList.Where(x => x.OperationGuid == fGuid).First().Operation as IBooleanResultProvider;
            fGuid = f.Inputs.FirstOrDefault(x => x.OperationPortId == 1).OperationGuid;
            IBRP2 = fList.Where(x => x.OperationGuid == fGuid).First().Operation as IBooleanResultProvider;
        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            // A missing key is reported rather than thrown, and LogicFunction stays null.
            if (parameters.ContainsKey("LogicFunction"))
            {
                LogicFunction = parameters["LogicFunction"];
            }
            else
            {
                ProcessMessage("Error from " + GetType().Name + ".  Parameter \"LogicFunction\" not specified.");
            }
        }
    }
}
