/*
 * Combines two lists of numbers from upstream scalar providers element by element, using the
 * operation named in ArithmeticOperation, and serves the combined list as its own scalar result.
 * SetInputs binds port 0 to ISP1 and port 1 to ISP2. DoAction pulls both lists, pairs values up to
 * the shorter length, appends the longer list's leftover values unchanged and stores everything in
 * Results. GetResult runs the calculation on first request and returns Results whatever port name
 * is asked for. A missing input is treated as an empty list and reported through ProcessMessage
 * instead of throwing.
 */
namespace Operations.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WeldMonitorCommonClasses.Model;

    class ConstantArithmetic : Operation, ITwoScalarReader, IScalarProvider
    {
        // A valid value should be specified for each input.
        public IScalarProvider ISP1 { get; set; } = null;
        public IScalarProvider ISP2 { get; set; } = null;

        // Specifies the operation to be performed on the constants.
        protected string ArithmeticOperation = "";

        /// <summary>
        /// Output port names handed to ISP1 and ISP2 when their lists are fetched; they are set
        /// together with the providers in SetInputs.
        /// </summary>
        internal string portName1 = "";
        internal string portName2 = "";

        /// <summary>
        /// Holds the output of the last DoAction. GetResult returns this list by reference, so all
        /// callers share it.
        /// </summary>
        private List<double> Results = new List<double>();

        public override void DoAction()
        {
            try
            {
                List<double> cnst1 = null;
                List<double> cnst2 = null;

                // Get the value of each input constant.
                if (ISP1 != null)
                {
                    cnst1 = ISP1.GetResult(portName1);
                    // A provider that returns null is treated like an empty list, so the length
                    // arithmetic below still works, and the problem is reported here.
                    if (cnst1 == null)
                    {
                        cnst1 = new List<double>();
                        ProcessMessage("Error from " + GetType().Name + ".  Constant 1 data is null");
                    }
                }
                else
                {
                    // With no provider bound, the input becomes an empty list and the same null
                    // message is raised. The provider is unbound when SetInputs got the wrong
                    // count or the port's operation is not an IScalarProvider. The tail checks
                    // below look for this exact text.
                    cnst1 = new List<double>();
                    ProcessMessage("Error from " + GetType().Name + ".  Constant 1 data is null");
                }
                if (ISP2 != null)
                {
                    cnst2 = ISP2.GetResult(portName2);
                    if (cnst2 == null)
                    {
                        cnst2 = new List<double>();
                        ProcessMessage("Error from " + GetType().Name + ".  Constant 2 data is null");
                    }
                }
                else
                {
                    cnst2 = new List<double>();
                    ProcessMessage("Error from " + GetType().Name + ".  Constant 2 data is null");
                }

                // ncommon is the number of positions that have a value from both inputs; for
                // example, 3 and 2 values give 2.
                int ncommon = (cnst1.Count <= cnst2.Count) ? cnst1.Count : cnst2.Count;

                // Each pass starts Results afresh, so after the loop it holds the paired values.
                // When either list is empty the body never runs and Results keeps whatever it held
                // before.
                for (int Index1 = 0; Index1 < ncommon; Index1++)
                {
                    int nPoints = 0;

                    if (cnst1.Count >= cnst2.Count)
                    {
                        nPoints = cnst2.Count;
                    }

                    if (cnst1.Count < cnst2.Count)
                    {
                        nPoints = cnst1.Count;
                    }

                    Results = new List<double>();

                    // Perform the specified arithmetic operation on input constants.
                    switch (ArithmeticOperation)
                    {
                        // Example with Subtraction and inputs [10, 20, 30] and [2, 4]: nPoints is
                        // 2 and Results becomes [8, 16]. The tail step below then appends 30,
                        // giving [8, 16, 30].
                        case "Addition":
                            Addition(Results, cnst1, cnst2, nPoints);
                            break;

                        case "Subtraction":
                            Subtraction(Results, cnst1, cnst2, nPoints);
                            break;

                        case "Multiplication":
                            Multiplication(Results, cnst1, cnst2, nPoints);
                            break;

                        // Division uses double arithmetic, so a zero divisor yields infinity or
                        // NaN rather than an exception.
                        case "Division":
                            Division(Results, cnst1, cnst2, nPoints);
                            break;
                    }
                }

                // Reading the Data if the Constant 1 is bigger than Constant 2
                if (cnst1.Count > cnst2.Count)
                {
                    // Values past the shared length are copied through unchanged, so Results has
                    // as many entries as the longer input.
                    for (int index1 = ncommon; index1 < cnst1.Count; index1++)
                    {
                        Results.Add(cnst1[index1]);
                    }

                    // The size warning is skipped when the shorter side was already reported as
                    // null, so an absent input produces one message, not two. This depends on the
                    // text matching the message raised above exactly.
                    if (!OperationsMessages.Messages.Contains("Error from " + GetType().Name + ".  Constant 2 data is null"))
                    {
                        ProcessMessage("Error from " + GetType().Name + ".  More values in Constant 1 than in Constant 2");
                    }
                }
                // Reading the Data if the Constant 2 is bigger than Constant 1
                if (cnst2.Count > cnst1.Count)
                {
                    for (int index1 = ncommon; index1 < cnst2.Count; index1++)
                    {
                        Results.Add(cnst2[index1]);
                    }

                    if (!OperationsMessages.Messages.Contains("Error from " + GetType().Name + ".  Constant 1 data is null"))
                    {
                        ProcessMessage("Error from " + GetType().Name + ".  More values in Constant 2 than in Constant 1");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported with a generic message and logged. Results keeps
                // whatever was built before the failure.
                ProcessMessage("Error from " + GetType().Name + ".");
                logger.Error(ex);
            }
        }

        /// <summary>
        /// portName is not used, so every port gets the same list. If the operation has not run,
        /// Action is called when no CalculationTask exists yet, and the caller then blocks on that
        /// task before Results is read.
        /// </summary>
        public List<double> GetResult(string portName)
        {
            if (!HasRun)
            {
                if (CalculationTask == null)
                {
                    Action();
                }
                CalculationTask.Wait();
            }

            return Results;
        }

        /// <summary>
        /// Adds two scalars.
        /// </summary>
        /// <param name="cnst1">Input scalar.</param>
        /// <param name="cnst2">Input scalar.</param>
        public void Addition(List<double> results, List<double> cnst1, List<double> cnst2, int nPoints)
        {
            // Appends to results without clearing it. Both inputs must hold at least nPoints
            // values or indexing throws.
            for (int i = 0; i < nPoints; i++)
            {
                results.Add(cnst1[i] + cnst2[i]);
            }
        }

        /// <summary>
        /// Subtracts two scalars.
        /// </summary>
        /// <param name="cnst1">Input scalar.</param>
        /// <param name="cnst2">Input scalar.</param>
        public void Subtraction(List<double> results, List<double> cnst1, List<double> cnst2, int nPoints)
        {
            for (int i = 0; i < nPoints; i++)
            {
                results.Add(cnst1[i] - cnst2[i]);
            }
        }

        /// <summary>
        /// Multiplies two scalars.
        /// </summary>
        /// <param name="cnst1">Input scalar.</param>
        /// <param name="cnst2">Input scalar.</param>
        public void Multiplication(List<double> results, List<double> cnst1, List<double> cnst2, int nPoints)
        {
            for (int i = 0; i < nPoints; i++)
            {
                results.Add(cnst1[i] * cnst2[i]);
            }
        }

        /// <summary>
        /// Divides two scalars.
        /// </summary>
        /// <param name="cnst1">Input scalar.</param>
        /// <param name="cnst2">Input scalar.</param>
        public void Division(List<double> results, List<double> cnst1, List<double> cnst2, int nPoints)
        {
            for (int i = 0; i < nPoints; i++)
            {
                results.Add(cnst1[i] / cnst2[i]);
            }
        }

        /// <summary>
        /// Exactly two inputs are required. With any other count only a message is raised, and the
        /// providers and port names keep their previous values.
        /// </summary>
        public override void SetInputs(ExecutableOperationData operationData, List<ExecutableOperationData> operationDataList)
        {
            if (operationData.Inputs.Count != 2)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + operationData.Inputs.Count.ToString());
            }
            else
            {
                // Get the input constant 1 (data) from the operation port data.
                OperationPort op1 = operationData.Inputs.FirstOrDefault(x => x.OperationPortId == 0);
                // An input list with no port id 0 leaves op1 null, so reading OperationGuid throws
                // a NullReferenceException out of SetInputs.
                Guid guid1 = op1.OperationGuid;

                // First throws InvalidOperationException when no operation in operationDataList
                // has this Guid. The as cast yields null for an operation that is not an
                // IScalarProvider, which DoAction then reports as null data.
                ISP1 = operationDataList.Where(x => x.OperationGuid == guid1).First().Operation as IScalarProvider;
                portName1 = op1.OperationPortName;

                // Get the input constant 2 (data) from the operation port data.
                OperationPort op2 = operationData.Inputs.FirstOrDefault(x => x.OperationPortId == 1);
                Guid guid2 = op2.OperationGuid;

                ISP2 = operationDataList.Where(x => x.OperationGuid == guid2).First().Operation as IScalarProvider;
                portName2 = op2.OperationPortName;
            }
        }

        /// <summary>
        /// No parameters are read, so ArithmeticOperation keeps whatever value it already holds.
        /// </summary>
        public override void LoadParameters(Dictionary<string, string> parameters)
        {

        }
        
    }
}
