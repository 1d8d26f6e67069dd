/*
 * Computes channel-by-channel differences between two lists of DataVectors pulled from upstream
 * providers and keeps one output list for downstream readers. SetInputs binds the two operand
 * providers by their 0/1 tags. DoAction later fetches both lists, pairs entries by index up to the
 * larger count, and stores a difference, a lone operand, or an empty placeholder for each index.
 * The getters run the operation on first use while HasRun is false, so SetInputs must come before
 * any getter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    /// <summary>
    /// Subtracts operand 2 from operand 1. When one side is missing, the present side is passed
    /// through, negated when it is operand 2, so the sign stays correct.
    /// </summary>
    class SubtractChannels : Operation, IReceiver, IDataVectorProvider, ITwoDataVectorReader, IFunction
    {
        private readonly float[] ChannelData = new float[0];
        private List<DataVector> dataVectors;
        private List<DataVector> dataVectors1;
        private List<DataVector> dataVectors2;
        private float DataRate;

        public IDataVectorProvider IDVP1 { get; set; }
        public IDataVectorProvider IDVP2 { get; set; }

        public override void DoAction()
        {
            try
            {
                // Checks both providers before any data is requested.
                CheckInputs(GetType().Name, IDVP1, IDVP2);

                // The list is rebuilt on every run, so nothing from an earlier run carries over.
                // If CheckInputs throws, the catch logs it and the previous list is left as it
                // was.
                dataVectors = new List<DataVector>();

                dataVectors1 = IDVP1?.GetDataVectors();
                dataVectors2 = IDVP2?.GetDataVectors();

                // n is the larger of the two counts. For example, counts 3 and 2 give n = 3, and
                // index 2 then has only operand 1.
                var n = NumDataVectors();
                DataVector dv;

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

                    // Reached when either entry is absent. That includes a null element inside a
                    // list, so if both are null nothing is added for this index.
                    if (dv1 == null || dv2 == null)
                    {
                        // one is null
                        if (dv1 == null && dv2 != null)
                        {
                            dv = dv2.Copy();
                            // A leading " - " marks a result built from operand 2 alone. A
                            // trailing " - " (as in dv1.Name + " - ") marks operand 1 alone.
                            dv.Name = @" - " + dv2.Name;
                            if (dv.Data != null)
                            {
                                // Only operand 2 is present, so the result is 0 − dv2, which is
                                // its negation.
                                Parallel.For(0, dv.Data.Length, i2 =>
                                 {
                                     dv.Data[i2] = -dv.Data[i2];
                                 });
                            }

                            dataVectors.Add(dv);
                        }
                        // Only operand 1 is present, so it is passed through unchanged, as x − 0.
                        if (dv2 == null && dv1 != null)
                        {
                            dv = dv1.Copy();
                            dv.Name = dv1.Name + @" - ";
                            dataVectors.Add(dv);
                        }
                    }
                    else
                    {

                        if (dv1.DataRateHz != dv2.DataRateHz)
                        {
                            ProcessMessage(@"Error from " + GetType().Name + ".  Waveform data rates are different");
                        }

                        // minLength is the overlap, the only span where both inputs have samples.
                        int minLength;
                        if (dv1.Data == null || dv2.Data == null)
                        {
                            if (dv1.Data == null && dv2.Data != null)
                            {
                                // Operand 1 has null data, so operand 2 is negated, the same as
                                // the missing-vector case.
                                dv = dv2.Copy();
                                dv.Name = @" - " + dv2.Name;
                                if (dv.Data != null)
                                {
                                    Parallel.For(0, dv.Data.Length, i2 =>
                                    {
                                        dv.Data[i2] = -dv.Data[i2];
                                    });
                                }
                                dataVectors.Add(dv);
                            }
                            else
                            if (dv2.Data == null && dv1.Data != null)
                            {
                                dv = dv1.Copy();
                                dv.Name = dv1.Name + @" - ";
                                dataVectors.Add(dv);
                            }
                            else
                            {
                                // Neither side has Data. The empty DataVector keeps later outputs
                                // at the same index as their inputs.
                                dataVectors.Add(new DataVector());
                            }

                            // Skips the length comparison below, which would dereference the null
                            // Data.
                            continue;
                        }

                        // The result is copied from the longer input, so samples beyond the
                        // overlap keep the longer channel's values.
                        if (dv1.Data.Length >= dv2.Data.Length)
                        {
                            // For example, lengths 1000 and 800 copy dv1. The first 800 samples
                            // become differences, and the last 200 keep dv1's values, as x − 0.
                            dv = dv1.Copy();
                            minLength = dv2.Data.Length;
                        }
                        else
                        {
                            // When operand 2 is longer, the whole copy is negated first. The tail
                            // then reads −dv2, matching 0 − dv2, and the overlap is overwritten
                            // below. For example, dv1 = [5], dv2 = [1, 2] gives [4, −2].
                            dv = dv2.Copy();
                            if (dv.Data != null)
                            {
                                Parallel.For(0, dv.Data.Length, i2 =>
                                {
                                    dv.Data[i2] = -dv.Data[i2];
                                });
                            }

                            minLength = dv1.Data.Length;
                        }

                        dv.Name = dv1.Name + @" - " + dv2.Name;

                        // Only the overlapping indexes hold true differences.
                        Parallel.For(0, minLength, i2 =>
                        {
                            // Each index is written by exactly one iteration. Indexes outside the
                            // overlap are not touched here.
                            dv.Data[i2] = dv1.Data[i2] - dv2.Data[i2];
                        });

                        dataVectors.Add(dv);
                    }
                }
            }
            catch (Exception e)
            {
                // Only the log sees the exception. No ProcessMessage is sent, and dataVectors
                // holds whatever entries were added before the failure.
                logger.Error(e);
            }
        }

        /// <summary>
        /// Returns the larger of the two list counts. A null list is reported through
        /// ProcessMessage and counts as zero, so two null lists give an empty output.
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

        public float[] GetData()
        {
            if (!HasRun)
            {
                // Runs DoAction through Action and waits for it, so the caller is blocked until
                // the output is ready.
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
            // Can return null if DoAction failed before the list was created.
            return dataVectors;
        }

        /// <summary>
        /// Needs exactly two inputs. The minuend is tagged 0 and the subtrahend is tagged 1.
        /// </summary>
        public override void SetInputs(Function f2, List<Function> fList)
        {
            if (f2.Inputs.Count != 2)
            {
                ProcessMessage(@"Error from " + GetType().Name + ".  Unexpected number of inputs: " + f2.Inputs.Count);
                return;
            }

            // The position of tag 0 in InputFunctionId selects the matching entry in Inputs. Its
            // FGuid then finds the producing function in fList, and the as-cast leaves IDVP1 null
            // when that function's Rec is not an IDataVectorProvider.
            var fg = f2.Inputs[f2.InputFunctionId.IndexOf(0)].FGuid;
            IDVP1 = fList.Where(x => x.FGuid == fg).First().Rec as IDataVectorProvider;

            // Tag 1 is the subtrahend, so swapping the tags changes the sign of every result.
            fg = f2.Inputs[f2.InputFunctionId.IndexOf(1)].FGuid;
            IDVP2 = fList.Where(x => x.FGuid == fg).First().Rec as IDataVectorProvider;
        }

        /// <summary>
        /// Subtraction takes no parameters, so the dictionary is not read.
        /// </summary>
        public override void LoadParameters(Dictionary<string, string> parameters)
        {
        }
    }
}
