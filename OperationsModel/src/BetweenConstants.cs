/*
 * Checks whether every value on the input port lies within an inclusive range set by one upper and
 * one lower scalar, and produces a single boolean. SetInputs sorts the configured ports into
 * upper, lower and input provider lists, each with a matching port-name list. DoAction flattens
 * each provider's values, validates the counts and computes the verdict. GetResult waits for that
 * calculation and returns the array; SetInputs must run before DoAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    class BetweenConstants : Operation, IBooleanResultProvider
    {
        /// <summary>
        /// Upper-bound providers, paired by index with upperPortNames, whose entry is the port name
        /// passed to that provider's GetResult; the lower and input lists pair the same way.
        /// </summary>
        internal List<IScalarProvider> upperISPs;
        internal List<IScalarProvider> lowerISPs;
        internal List<IScalarProvider> inputISPs;
        internal List<string> upperPortNames;
        internal List<string> lowerPortNames;
        internal List<string> inputPortNames;
        /// <summary>
        /// Single-element verdict array, assigned only after validation passes, so an early return
        /// leaves whatever it held before.
        /// </summary>
        bool[] results;

        public override void DoAction()
        {
            try
            {
                List<double> uppers = new List<double>();
                List<double> lowers = new List<double>();
                List<double> constants = new List<double>();


                // A provider may return several values for its port, and all of them are appended,
                // so one upper port yielding two values still fails the one-value check below.
                for (int i = 0; i < upperISPs.Count; i++)
                {
                    IScalarProvider ISP = upperISPs[i];
                    List<double> U = ISP.GetResult(upperPortNames[i]);
                    for (int k = 0; k < U.Count; k++)
                    {
                        uppers.Add(U[k]);
                    }
                }

                for (int i = 0; i < lowerISPs.Count; i++)
                {
                    IScalarProvider ISP = lowerISPs[i];
                    List<double> L = ISP.GetResult(lowerPortNames[i]);
                    for (int k = 0; k < L.Count; k++)
                    {
                        lowers.Add(L[k]);
                    }
                }

                for (int i = 0; i < inputISPs.Count; i++)
                {
                    IScalarProvider ISP = inputISPs[i];
                    List<double> C = ISP.GetResult(inputPortNames[i]);
                    for (int k = 0; k < C.Count; k++)
                    {
                        constants.Add(C[k]);
                    }
                }

                // Every problem is reported before anything returns, so one run can log several
                // messages, such as no lower constant together with two upper constants.
                if (uppers.Count == 0)
                {
                    ProcessMessage("Error from " + GetType().Name + ".  No Upper Constant.");
                }

                if (lowers.Count == 0)
                {
                    ProcessMessage("Error from " + GetType().Name + ".  No Lower Constant.");

                }
                if (constants.Count == 0)
                {
                    ProcessMessage("Error from " + GetType().Name + ".  No Input Constant.");
                }
                
                if (uppers.Count > 1)
                {
                    ProcessMessage("Error from " + GetType().Name + ".  Only 1 Upper Constant may be used.");
                }

                if (lowers.Count > 1)
                {
                    ProcessMessage("Error from " + GetType().Name + ".  Only 1 Lower Constant may be used.");
                }

                // Any message recorded in OperationsMessages ends the run here without assigning
                // results.
                if (OperationsMessages.Messages.Count > 0)
                {
                    return;
                }

                results = new bool[1];
                results[0] = true;

                // The verdict starts true and flips at the first value outside the inclusive
                // range: with upper 10 and lower 2, inputs 3 and 10 give true, while 3 and 11 stop
                // at 11 with false.
                for (int j = 0; j < constants.Count; j++)
                {
                    if (constants[j] > uppers[0] || constants[j] < lowers[0])
                    {
                        results[0] = false;
                        break;
                    }
                }

            }
            catch (Exception Ex)
            {
                // Any exception, such as a null provider, is reported and logged, and results is
                // left unchanged.
                ProcessMessage("Error from " + GetType().Name);
                logger.Error(Ex);
            }
        }



        /// <summary>
        /// Needs at least three inputs; with fewer it reports and returns before the lists are
        /// created.
        /// </summary>
        override public void SetInputs(ExecutableOperationData op, List<ExecutableOperationData> opList)
        {
            if (op.Inputs.Count < 3)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + op.Inputs.Count.ToString());
                return;
            }

            upperISPs = new List<IScalarProvider>();
            lowerISPs = new List<IScalarProvider>();
            inputISPs = new List<IScalarProvider>();
            upperPortNames = new List<string>();
            lowerPortNames = new List<string>();
            inputPortNames = new List<string>();

            // Input1 carries the upper bound, Input3 the lower bound and Input2 the values under
            // test, and any other port id is ignored. First throws if no operation in opList has
            // the GUID, and the as-cast stores null for an operation that is not an
            // IScalarProvider.
            for (int i = 0; i < op.Inputs.Count; i++)
            {
                switch (op.Inputs[i].OperationPortId)
                {
                    case (int)OperationsCommon.Model.HelperObjects.InputPortIds.Input1:
                        {
                            upperISPs.Add((opList.Where(x => x.OperationGuid == op.Inputs[i].OperationGuid).First().Operation as IScalarProvider));
                            upperPortNames.Add(op.Inputs[i].OperationPortName);
                            break;
                        }

                    case (int)OperationsCommon.Model.HelperObjects.InputPortIds.Input3:
                        {
                            lowerISPs.Add((opList.Where(x => x.OperationGuid == op.Inputs[i].OperationGuid).First().Operation as IScalarProvider));
                            lowerPortNames.Add(op.Inputs[i].OperationPortName);
                            break;
                        }
                    case (int)OperationsCommon.Model.HelperObjects.InputPortIds.Input2:
                        {
                            inputISPs.Add((opList.Where(x => x.OperationGuid == op.Inputs[i].OperationGuid).First().Operation as IScalarProvider));
                            inputPortNames.Add(op.Inputs[i].OperationPortName);
                            break;
                        }
                }
            }
        }

        override public void LoadParameters(Dictionary<string, string> parameters)
        {
        }

        /// <summary>
        /// When HasRun is false, it calls Action if no CalculationTask exists yet, then waits on
        /// CalculationTask before returning results.
        /// </summary>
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
    }
}
