/*
 * Checks whether each input waveform lies between an upper and a lower limit waveform, point by
 * point, and produces one combined pass/fail vector plus one overall Boolean. SetInputs sorts the
 * connected providers by port into upper, input and lower lists. DoAction pulls all their
 * waveforms and pairs the n-th input with the n-th upper and lower limit. GetResult and
 * GetWaveforms start the calculation if it hasn't run, then wait for it. The combined vector is a
 * copy of the longest input, set to 1 everywhere and cleared to 0 at any index where any input
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OperationsCommon.Model;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    class BetweenCalc : Operation, IBooleanResultProvider, IWaveformProvider
    {
        /// <summary>
        /// Providers wired to port 0 (upper limit). SetInputs creates and fills this list only when
        /// it gets three or more inputs, and DoAction reads it.
        /// </summary>
        List<IWaveformProvider> upperWP;
        /// <summary>
        /// Providers wired to port 2 (lower limit), filled by SetInputs in the same pass as the
        /// other two lists.
        /// </summary>
        List<IWaveformProvider> lowerWP;
        /// <summary>
        /// Providers wired to port 1, whose waveforms are the ones tested against the limits.
        /// </summary>
        List<IWaveformProvider> inputWP;
        IWaveformProvider inputWaveform { get; set; }
        public IWaveformProvider IWP1 { get; set; }
        public IWaveformProvider IWP2 { get; set; }
        Boolean[] results;

        List<DataVector> resultWaveforms;
        /// <summary>
        /// Single-element list so GetWaveforms can return it. Element 0 has the length of the
        /// longest input and holds 1 where every input passed at that index and 0 where any input
        /// failed.
        /// </summary>
        List<DataVector> combinedResults;
        /// <summary>
        /// Single-element array returned by GetResult. Each run starts it as true, and any failing
        /// point or any exception sets it to false.
        /// </summary>
        Boolean[] combinedResultValue;

        public override void DoAction()
        {
            try
            {
                List<DataVector> upperWaveforms = new List<DataVector>();
                List<DataVector> lowerWaveforms = new List<DataVector>();
                List<DataVector> inputWaveforms = new List<DataVector>();
                // Each provider may return several waveforms, and they are flattened in provider
                // order. The pairing below is therefore by overall position in these lists, not by
                // provider.
                foreach (IWaveformProvider wp in upperWP)
                {
                    upperWaveforms.AddRange(wp.GetWaveforms());
                }
                foreach (IWaveformProvider wp in lowerWP)
                {
                    lowerWaveforms.AddRange(wp.GetWaveforms());
                }
                foreach (IWaveformProvider wp in inputWP)
                {
                    inputWaveforms.AddRange(wp.GetWaveforms());
                }
                // Modified to use the first input waveform with the largest number of points
                int maxpts = 0;
                int maxwfndx = 0;
                // Strict greater-than keeps the first of equal-length waveforms: lengths 100, 200,
                // 200 pick index 1. With no inputs, index 0 is still used below, so the indexer
                // throws and the catch sets a false result.
                for (int i = 0; i < inputWaveforms.Count; i++)
                {
                    if (inputWaveforms[i].Data.Length > maxpts)
                    {
                        maxpts = inputWaveforms[i].Data.Length;
                        maxwfndx = i;
                    }
                }

                // Create a combined result waveform using the input waveform with the most points
                combinedResults = new List<DataVector>();
                // Working on a copy leaves the provider's data untouched. Only the copy's length
                // and metadata matter, since every point is overwritten next.
                combinedResults.Add(inputWaveforms[maxwfndx].Copy());
                // Convert.ToSingle maps true to 1 and false to 0, and these are the values written
                // into all result vectors.
                float trueAsFloat = Convert.ToSingle(true);
                float falseAsFloat = Convert.ToSingle(false);
                // Initialize the result to true
                System.Threading.Tasks.Parallel.For(0, combinedResults[0].Data.Length, i => { combinedResults[0].Data[i] = trueAsFloat; });
                // The overall result starts as pass, and only a failing point clears it. If no
                // input has a failing point it stays true.
                combinedResultValue = new Boolean[] { true };

                results = new Boolean[inputWaveforms.Count];
                resultWaveforms = new List<DataVector>();
                // These are declared outside the loop, so when there are fewer limit waveforms
                // than inputs the last available limit is reused. For example, with one upper
                // limit and three inputs, all three inputs are tested against upper limit 0.
                DataVector upperWaveform = null;
                DataVector lowerWaveform = null;
                for (int inputWaveformIndex = 0; inputWaveformIndex < inputWaveforms.Count; inputWaveformIndex++)
                {
                    if (inputWaveformIndex < upperWaveforms.Count)
                    {
                        upperWaveform = upperWaveforms[inputWaveformIndex];
                    }
                     if (inputWaveformIndex < lowerWaveforms.Count)
                    {
                        lowerWaveform = lowerWaveforms[inputWaveformIndex];
                    }
                    DataVector inputWaveform = inputWaveforms[inputWaveformIndex];
                    // Per-input verdict: it starts true and is cleared by any failing point of
                    // this input.
                    results[inputWaveformIndex] = true;
                    // Create a bool at every point to compare with the waveform
                    DataVector bWaveform = new DataVector();
                    bWaveform = inputWaveform.Copy();
                    bWaveform.ChannelName = "";
                    // The per-input result vector is another copy of the input, so it has the
                    // input's length. It is appended before the parallel loop runs, so index
                    // inputWaveformIndex refers to it inside the loop.
                    resultWaveforms.Add(inputWaveform.Copy());
                    // Iterations run in parallel, but they only ever write false into the shared
                    // flags and 0 into the combined vector. The outcome therefore doesn't depend
                    // on the order in which points are processed.
                    System.Threading.Tasks.Parallel.For(0, inputWaveform.Data.Length, i =>
                    {
                        // Points past the end of either limit count as failures. For example, a
                        // 120-point input checked against 100-point limits fails at indices 100 to
                        // 119.
                        if (i < upperWaveform.Data.Count() && i < lowerWaveform.Data.Count())
                        {
                            // Both limits are inclusive, so a point equal to either limit passes.
                            if (upperWaveform.Data[i] >= inputWaveform.Data[i] && inputWaveform.Data[i] >= lowerWaveform.Data[i])
                            {
                                resultWaveforms[inputWaveformIndex].Data[i] = trueAsFloat;
                            }
                            else
                            {
                                resultWaveforms[inputWaveformIndex].Data[i] = falseAsFloat;
                                results[inputWaveformIndex] = false;
                                combinedResultValue[0] = false;
                                // Index i always fits the combined vector, because that vector was
                                // copied from the longest input.
                                combinedResults[0].Data[i] = Convert.ToSingle(false);
                            }
                        }
                        else
                        {
                            resultWaveforms[inputWaveformIndex].Data[i] = falseAsFloat;
                            results[inputWaveformIndex] = false;
                            combinedResultValue[0] = false;
                            combinedResults[0].Data[i] = Convert.ToSingle(false);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one that Parallel.For wraps in an AggregateException,
                // makes the overall result false. The combined vector keeps whatever was written
                // before the failure.
                combinedResultValue = new Boolean[] { false };
                string funcName = this.GetType().Name;
                ProcessMessage("Error from " + funcName + ".  Error during calculation.");
                logger.Error(ex);
                if (IWP1 == null || IWP2 == null || inputWaveform == null)
                {
                    if (IWP1 == null)
                    {
                        ProcessMessage(funcName + ".  Input waveform is null.");
                    }
                    if (IWP2 == null)
                    {
                        ProcessMessage(funcName + ".  Upper limit is null.");
                    }
                    if (inputWaveform == null)
                    {
                        ProcessMessage(funcName + ".  Lower limit is null.");
                    }
                    return;
                }
                List<DataVector> upperWaveforms = IWP1.GetWaveforms();
                List<DataVector> lowerWaveforms = IWP2.GetWaveforms();
                List<DataVector> inputWaveforms = inputWaveform.GetWaveforms();
                if (upperWaveforms == null || IWP2 == null || inputWaveform == null)
                {
                    if (upperWaveforms == null)
                    {
                        ProcessMessage(funcName + ".  No upper limit waveforms.");
                    }
                    if (lowerWaveforms == null)
                    {
                        ProcessMessage(funcName + ".  No lower limit waveforms.");
                    }
                    if (inputWaveforms == null)
                    {
                        ProcessMessage(funcName + ".  No input waveforms.");
                    }
                    return;
                }
            }
        }

        //  Returns true if the waveform is between the limits, false if not.
        public Boolean[] GetResult()
        {
            // If the operation hasn't run and no task exists yet, Action is called to start it. In
            // either case the caller then blocks on CalculationTask until DoAction has filled the
            // result fields.
            if (!HasRun)
            {
                if (CalculationTask == null)
                {
                    Action();
                }
                CalculationTask.Wait();
            }
            return combinedResultValue;
        }

        /// <summary>
        /// Uses the same start-if-needed-then-wait pattern as GetResult, but returns the
        /// single-element combined list.
        /// </summary>
        public List<DataVector> GetWaveforms()
        {
            if (!HasRun)
            {
                if (CalculationTask == null)
                {
                    Action();
                }
                CalculationTask.Wait();
            }
            return combinedResults;
        }

        public override void SetInputs(ExecutableOperationData fData, List<ExecutableOperationData> functionList)
        {
            try
            {
                // Fewer than three inputs only posts a message. The port lists stay unset, so a
                // later DoAction fails into its catch.
                if (fData.Inputs.Count < 3)
                {
                    ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + fData.Inputs.Count.ToString());
                }
                else
                {
                    // New code to allow for multiple condition waveforms
                    upperWP = new List<IWaveformProvider>();
                    lowerWP = new List<IWaveformProvider>();
                    inputWP = new List<IWaveformProvider>();
                    // Every input is routed by its port id, so several providers can feed the same
                    // port. Port ids other than 0, 1 and 2 are ignored.
                    for (int k = 0; k < fData.Inputs.Count; k++)
                    {
                        switch (fData.Inputs[k].OperationPortId)
                        {
                            case 0:
                                // First throws when no entry in functionList has the input's guid,
                                // and the catch below reports that. The as cast yields null when
                                // the matched operation isn't a waveform provider.
                                upperWP.Add(functionList.Where(x => x.OperationGuid == fData.Inputs[k].OperationGuid).First().Operation as IWaveformProvider);
                                break;
                            case 2:
                                lowerWP.Add(functionList.Where(x => x.OperationGuid == fData.Inputs[k].OperationGuid).First().Operation as IWaveformProvider);
                                break;
                            case 1:
                                inputWP.Add(functionList.Where(x => x.OperationGuid == fData.Inputs[k].OperationGuid).First().Operation as IWaveformProvider);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Error processing inputs.");
                logger.Error(ex);
            }
        }

        /// <summary>
        /// This operation takes no parameters.
        /// </summary>
        public override void LoadParameters(Dictionary<string, string> parameters)
        {

        }
    }
}
