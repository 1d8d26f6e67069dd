/*
 * Tests whether the values on port Input1 are greater than or equal to those on port Input2, and
 * yields a boolean array. SetInputs records the providers and port names for each side. DoAction
 * flattens each side's values and picks one of four helpers by how many values each side has.
 * GetResult waits for the run and returns the array. One-to-one, one-to-many and many-to-one give
 * one boolean, while many-to-many gives an empty array and a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    class CompareConstants : Operation, IBooleanResultProvider
    {
        /// <summary>
        /// Side-1 providers, paired by index with lPortName1; LISP2 and lPortName2 hold side 2 the
        /// same way.
        /// </summary>
        internal List<IScalarProvider> LISP1;
        internal List<string> lPortName1;
        internal List<IScalarProvider> LISP2;
        internal List<string> lPortName2;
        /// <summary>
        /// Flattened values for each side, rebuilt at the start of every DoAction and read by the
        /// comparison helpers.
        /// </summary>
        List<double> constants1 = null;
        List<double> constants2 = null;

        bool[] results;

        public override void DoAction()
        {
            try
            {
                constants1 = new List<double>();
                constants2 = new List<double>();

                // Values from every side-1 provider are concatenated in port order, and side 2
                // below is built the same way.
                for (int i = 0; i < LISP1.Count; i++)
                {
                    IScalarProvider ISP = LISP1[i];
                    List<double> scalars = ISP.GetResult(lPortName1[i]);
                    for (int j = 0; j < scalars.Count; j++)
                    {
                        constants1.Add(scalars[j]);
                    }
                }

                for (int i = 0; i < LISP2.Count; i++)
                {
                    IScalarProvider ISP = LISP2[i];
                    List<double> scalars = ISP.GetResult(lPortName2[i]);
                    for (int j = 0; j < scalars.Count; j++)
                    {
                        constants2.Add(scalars[j]);
                    }
                }

                // If either side has no values, the run ends with a message and results is left
                // unchanged.
                if (constants1.Count == 0)
                {
                    ProcessMessage("Error from " + GetType().Name + ".  Constant 1 data is null");
                    return;
                }
                if (constants2.Count == 0)
                {
                    ProcessMessage("Error from " + GetType().Name + ".  Constant 2 data is null");
                    return;
                }

                // With 1 and 1 values it calls Single1Single2, with 1 and 4 Single1Multiple2, with
                // 4 and 1 Multiple1Single2, and with 4 and 4 Multiple1Multiple2.
                if (constants1.Count == 1)
                {
                    if (constants2.Count == 1)
                    {
                        //Just 1 (>=) 1
                        Single1Single2();
                    }
                    else
                    {
                        //1 (>=) lots  -- is that single value greater?  --  False at first fail  	 
                        Single1Multiple2();
                    }
                }
                else
                {
                    if (constants2.Count == 1)
                    {
                        //lots (>=) 1  -- is all of those values greater?   --  False at first fail
                        Multiple1Single2();
                    }
                    else
                    {
                        //Unsupported configuration.  Multiple values compared against multiple values.
                        Multiple1Multiple2();
                    }
                }


            }
            catch (Exception Ex)
            {
                // Exceptions are logged and reported, and results is left as it was.
                logger.Error(Ex);
                ProcessMessage("Error from " + GetType().Name);
            }
        }

        /// <summary>
        /// True when the side-1 value is at least the side-2 value, so 5 against 5 gives true.
        /// </summary>
        void Single1Single2()
        {
            results = new bool[1];
            results[0] = constants1[0] >= constants2[0];
        }

        /// <summary>
        /// True only if the single side-1 value is at least every side-2 value: 5 against 3 and 5
        /// gives true, while 5 against 3 and 6 stops at 6 with false.
        /// </summary>
        void Single1Multiple2()
        {
            results = new bool[1];
            results[0] = true;

            for (int i = 0; i < constants2.Count; i++)
            {
                if (constants1[0] < constants2[i])
                {
                    results[0] = false;
                    break;
                }
            }
        }

        /// <summary>
        /// True only if every side-1 value is at least the single side-2 value: 4 and 7 against 4
        /// gives true, while 3 and 7 against 4 fails at 3.
        /// </summary>
        void Multiple1Single2()
        {
            results = new bool[1];
            results[0] = true;

            for (int i = 0; i < constants1.Count; i++)
            {
                if (constants1[i] < constants2[0])
                {
                    results[0] = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Yields an empty array rather than null, so readers of GetResult must check the length
        /// before using element 0.
        /// </summary>
        void Multiple1Multiple2()
        {
            results = new bool[0];
            ProcessMessage("Error from " + GetType().Name + ".  Multiple Constants 1 and 2 are not supported.");
        }

        /// <summary>
        /// Needs at least two inputs, and with fewer it returns before the lists are created.
        /// Input1 ports feed side 1, Input2 ports feed side 2, and other ids are skipped. First
        /// throws when no GUID matches, and the as-cast stores null for a non-IScalarProvider.
        /// </summary>
        override public void SetInputs(ExecutableOperationData op, List<ExecutableOperationData> opList)
        {
            if (op.Inputs.Count < 2)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + op.Inputs.Count.ToString());
                return;
            }

            LISP1 = new List<IScalarProvider>();
            lPortName1 = new List<string>();
            LISP2 = new List<IScalarProvider>();
            lPortName2 = new List<string>();

            for (int i = 0; i < op.Inputs.Count; i++)
            {
                switch (op.Inputs[i].OperationPortId)
                {
                    case (int)OperationsCommon.Model.HelperObjects.InputPortIds.Input1:
                        {
                            LISP1.Add((opList.Where(x => x.OperationGuid == op.Inputs[i].OperationGuid).First().Operation as IScalarProvider));
                            lPortName1.Add(op.Inputs[i].OperationPortName);
                            break;
                        }

                    case (int)OperationsCommon.Model.HelperObjects.InputPortIds.Input2:
                        {
                            LISP2.Add((opList.Where(x => x.OperationGuid == op.Inputs[i].OperationGuid).First().Operation as IScalarProvider));
                            lPortName2.Add(op.Inputs[i].OperationPortName);
                            break;
                        }
                }
            }
        }

        override public void LoadParameters(Dictionary<string, string> parameters)
        {
        }

        /// <summary>
        /// When HasRun is false, it calls Action if no CalculationTask exists yet and then blocks
        /// on the task before returning results.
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
