/*
 * Divides the vectors of a first input list by those of a second, pairing them by list position.
 * SetInputs binds the dividend and divisor providers, DoAction fills dataVectors, and the getters
 * run the operation on first use. Unlike addition, a position where either list has no vector is
 * skipped, so the output can be shorter than the longer input and its positions need not line up
 * with it. A single zero divisor anywhere in a pair discards that pair's whole result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    class DivideChannels : Operation, IReceiver, IDataVectorProvider, ITwoDataVectorReader, IFunction
    {
        private readonly float[] ChannelData = new float[0];
        private List<DataVector> dataVectors;
        private List<DataVector> dataVectors1;
        private List<DataVector> dataVectors2;
        private float DataRate;

        public IDataVectorProvider IDVP1 { get; set; }
        public IDataVectorProvider IDVP2 { get; set; }
        public bool IsClamped { get; set; }

        public override void DoAction()
        {
            try
            {
                dataVectors1 = IDVP1?.GetDataVectors();
                dataVectors2 = IDVP2?.GetDataVectors();
                var n = NumDataVectors();
                DataVector dv;

                dataVectors = new List<DataVector>();
                for (var i = 0; i < n; i++)
                {
                    DataVector dv1 = null;
                    DataVector dv2 = null;
                    if (dataVectors1?.Count > i)
                    {
                        dv1 = dataVectors1?[i];
                    }

                    if (dataVectors2?.Count > i)
                    {
                        dv2 = dataVectors2?[i];
                    }

                    // A skipped pair adds nothing to dataVectors, so later results shift down; 3
                    // vectors against 1 yields a single result.
                    if (dv1 == null || dv2 == null)
                    {
                        continue;
                    }

                    if (dv1.DataRateHz != dv2.DataRateHz)
                    {
                        ProcessMessage(GetType().Name + ".  Waveform data rates are different");
                    }

                    int minLength;
                    // A null Data on either side yields an empty DataVector placeholder for this
                    // position.
                    if (dv1.Data == null || dv2.Data == null)
                    {
                        dataVectors.Add(new DataVector());
                        continue;
                    }

                    // The result starts as a copy of the shorter vector, so its length equals
                    // minLength; with equal lengths the divisor is copied. For lengths 5 and 3 the
                    // result holds 3 quotients.
                    if (dv1.Data.Length >= dv2.Data.Length)
                    {
                        dv = dv2.Copy();
                        minLength = dv2.Data.Length;
                    }
                    else
                    {
                        dv = dv1.Copy();
                        minLength = dv1.Data.Length;
                    }

                    dv.Name = dv1.Name + @" ÷ " + dv2.Name;
                    // Any iteration that meets a zero divisor sets this flag; nothing sets it back
                    // to false.
                    var divideByZero = false;
                    Parallel.For(0, minLength, i2 =>
                    {
                        // The comparison is exact, so a very small nonzero divisor is still used.
                        // The sample at a zero divisor is left unwritten, and the whole result is
                        // then replaced below.
                        if (dv2.Data[i2] == 0)
                        {
                            divideByZero = true;
                        }
                        else
                        {
                            dv.Data[i2] = dv1.Data[i2] / dv2.Data[i2];
                        }
                    });
                    // One zero divisor turns the entire pair into an empty DataVector and a single
                    // message, not a partial result.
                    if (divideByZero)
                    {
                        ProcessMessage(@"Error from " + GetType().Name + ".  Divide by zero");
                        dataVectors.Add(new DataVector());
                    }
                    else
                    {
                        dataVectors.Add(dv);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Same count rule as in addition: the larger list count, with a null list reported and
        /// counted as zero.
        /// </summary>
        private int NumDataVectors()
        {
            var n = 0;
            if (dataVectors1 == null)
            {
                ProcessMessage(@"Error from " + GetType().Name + ".  Waveform 1 data is null");
            }
            else
            {
                n = dataVectors1.Count;
            }
            if (dataVectors2 == null)
            {
                ProcessMessage(@"Error from " + GetType().Name + ".  Waveform 2 data is null");
            }
            else
            {
                if (dataVectors2.Count > n)
                {
                    n = dataVectors2.Count;
                }
            }
            return n;
        }

        /// <summary>
        /// Uses the same run-on-demand check as GetDataVectors, but returns the ChannelData and
        /// DataRate fields rather than the computed vectors.
        /// </summary>
        public float[] GetData()
        {
            if (!HasRun)
            {
                Action().Wait();
            }
            return ChannelData;
        }

        public float GetDataRate()
        {
            if (!HasRun)
            {
                Action().Wait();
            }
            return DataRate;
        }

        public List<DataVector> GetDataVectors()
        {
            if (!HasRun)
            {
                Action().Wait();
            }
            return dataVectors;
        }

        /// <summary>
        /// Binds the dividend from slot 0 and the divisor from slot 1, so swapping the slot ids
        /// swaps the operands.
        /// </summary>
        public override void SetInputs(Function f2, List<Function> fList)
        {
            if (f2.Inputs.Count != 2)
            {
                ProcessMessage(@"Error from " + GetType().Name + ".  Unexpected number of inputs: " + f2.Inputs.Count);
                return;
            }

            var fg = f2.Inputs[f2.InputFunctionId.IndexOf(0)].FGuid;
            IDVP1 = fList.Where(x => x.FGuid == fg).First().Rec as IDataVectorProvider;

            fg = f2.Inputs[f2.InputFunctionId.IndexOf(1)].FGuid;
            IDVP2 = fList.Where(x => x.FGuid == fg).First().Rec as IDataVectorProvider;
        }

        /// <summary>
        /// Division reads no parameters.
        /// </summary>
        public override void LoadParameters(Dictionary<string, string> parameters)
        {
        }
    }
}
