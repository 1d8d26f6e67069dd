/*
 * Multiplies two lists of vectors sample by sample, pairing vectors by list position. SetInputs
 * binds the two providers from input slots 0 and 1, DoAction pulls both lists and fills
 * dataVectors, and the getters wait on Action() when HasRun is false. Positions where either list
 * has no vector are skipped, and a pair with a null Data array gives an empty DataVector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    // ReSharper disable once InconsistentNaming
    class MultiplyChannels : Operation, IReceiver, IDataVectorProvider, ITwoDataVectorReader, IFunction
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
                // A null provider, or a Rec that was not an IDataVectorProvider, leaves its list
                // null; NumDataVectors then counts it as zero.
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

                    // With 4 and 2 vectors, only positions 0 and 1 produce results.
                    if (dv1 == null || dv2 == null)
                    {
                        continue;
                    }

                    // A rate mismatch is only reported; the multiplication still goes ahead.
                    if (dv1.DataRateHz != dv2.DataRateHz)
                    {
                        ProcessMessage(@"Error from " + GetType().Name + ".  Waveform data rates are different");
                    }

                    int minLength;
                    if (dv1.Data == null || dv2.Data == null)
                    {
                        dataVectors.Add(new DataVector());
                        continue;
                    }

                    // The shorter vector is copied, so a pair of lengths 5 and 3 gives 3 products.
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

                    dv.Name = dv1.Name + @" * " + dv2.Name;

                    // Iterations write separate indexes of dv.Data, so no locking is needed.
                    Parallel.For(0, minLength, i2 =>
                    {
                        dv.Data[i2] = dv1.Data[i2] * dv2.Data[i2];
                    });

                    dataVectors.Add(dv);
                }
            }
            catch (Exception e)
            {
                // An exception stops the loop, and results added before it stay in dataVectors.
                logger.Error(e);
            }
        }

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
        /// DataRate fields rather than the products.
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
        /// The first operand comes from slot 0 and the second from slot 1. A missing slot id or an
        /// unknown GUID throws here.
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
