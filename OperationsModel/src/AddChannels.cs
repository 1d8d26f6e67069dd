/*
 * Adds two lists of waveform vectors sample by sample, pairing the vectors by their position in
 * each list. SetInputs binds the two upstream providers from input slots 0 and 1. DoAction pulls
 * both lists and builds dataVectors. GetDataVectors hands that list out, and runs the operation
 * first if HasRun is false. When one list is shorter, or one vector has no Data, the other vector
 * is passed through as a renamed copy instead of being dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    class AddChannels : Operation, IReceiver, IDataVectorProvider, ITwoDataVectorReader, IFunction
    {
        /// <summary>
        /// Result list, rebuilt on every DoAction; if an exception interrupts the loop, it keeps
        /// whatever was added before it.
        /// </summary>
        private List<DataVector> dataVectors;
        private List<DataVector> dataVectors1;
        private List<DataVector> dataVectors2;

        public IDataVectorProvider IDVP1 { get; set; }
        public IDataVectorProvider IDVP2 { get; set; }

        public override void DoAction()
        {
            try
            {
                // A null provider leaves its list null, which NumDataVectors reports and counts as
                // zero vectors.
                dataVectors1 = IDVP1?.GetDataVectors();
                dataVectors2 = IDVP2?.GetDataVectors();

                var n = NumDataVectors();
                DataVector dv;

                dataVectors = new List<DataVector>();
                for (var i = 0; i < n; i++)
                {
                    DataVector dv1 = null;
                    DataVector dv2 = null;
                    // An index past the end of the shorter list leaves dv1 or dv2 null. Example: 3
                    // vectors against 1 gives a summed pair at i = 0, then copies of the first
                    // list's vectors at i = 1 and 2.
                    if (dataVectors1?.Count > i)
                    {
                        dv1 = dataVectors1?[i];
                    }

                    if (dataVectors2?.Count > i)
                    {
                        dv2 = dataVectors2?[i];
                    }

                    if (dv1 == null || dv2 == null)
                    {
                        // one is null
                        if (dv1 == null && dv2 != null)
                        {
                            dv = dv2.Copy();
                            dv.Name = @" + " + dv2.Name;
                            dataVectors.Add(dv);
                        }
                        if (dv2 == null && dv1 != null)
                        {
                            dv = dv1.Copy();
                            dv.Name = @" + " + dv1.Name;
                            dataVectors.Add(dv);
                        }
                    }
                    else
                    {

                        // A rate mismatch is only reported; the samples are still added index by
                        // index.
                        if (dv1.DataRateHz != dv2.DataRateHz)
                        {
                            ProcessMessage(@"Error from " + GetType().Name + ".  Waveform data rates are different");
                        }

                        int minLength;
                        // When exactly one Data array is null, the other vector is copied through;
                        // when both are null, an empty DataVector keeps this output position
                        // filled.
                        if (dv1.Data == null || dv2.Data == null)
                        {
                            if (dv1.Data == null && dv2.Data != null)
                            {
                                dv = dv2.Copy();
                                dv.Name = @" + " + dv2.Name;
                                dataVectors.Add(dv);
                            }
                            else
                            if (dv2.Data == null && dv1.Data != null)
                            {
                                dv = dv1.Copy();
                                dv.Name = dv1.Name + @" + ";
                                dataVectors.Add(dv);
                            }
                            else
                            {
                                dataVectors.Add(new DataVector());
                            }

                            continue;
                        }

                        // The copy starts from the longer vector, so the result keeps its length.
                        // Example: lengths 5 and 3 give minLength 3; samples 0 to 2 are sums, and
                        // samples 3 and 4 are what the copy holds.
                        if (dv1.Data.Length >= dv2.Data.Length)
                        {
                            dv = dv1.Copy();
                            minLength = dv2.Data.Length;
                        }
                        else
                        {
                            dv = dv2.Copy();
                            minLength = dv1.Data.Length;
                        }

                        dv.Name = dv1.Name + @" + " + dv2.Name;
                        // Each iteration writes only its own index, so the parallel loop needs no
                        // locking.
                        Parallel.For(0, minLength, i2 =>
                        {
                            dv.Data[i2] = dv1.Data[i2] + dv2.Data[i2];
                        });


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
        /// Returns the larger of the two counts, and counts a null list as zero after reporting it.
        /// Counts 2 and 4 give 4; two null lists give 0, so DoAction produces an empty list.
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
        /// Waits on Action() on the first request, which may in turn run the upstream providers
        /// through their own GetDataVectors.
        /// </summary>
        public List<DataVector> GetDataVectors()
        {
            if (!HasRun)
            {
                Action().Wait();
            }
            return dataVectors;
        }

        /// <summary>
        /// Operands are chosen by slot id, not by storage order. A missing slot makes IndexOf
        /// return -1 and the indexer throw. An unknown GUID makes First throw.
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

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
        }
    }
}
