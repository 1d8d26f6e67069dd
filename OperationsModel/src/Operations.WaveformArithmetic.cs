/*
 * Combines two lists of waveforms point by point with addition, subtraction, multiplication or
 * division. SetInputs wires the first list's provider from port 0 and the second from port 1.
 * DoAction fetches both lists and pairs vectors by index up to the shorter list. It checks each
 * pair's data rate and length and writes each result into a copy of the shorter vector. Results
 * collect in outputDataVectors, which GetWaveforms returns after making sure the calculation has
 * run.
 */
using DataAcquisitionLayer.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    class WaveformArithmetic : Operation, IWaveformProvider, ITwoWaveformReader
    {
        /// <summary>
        /// Selects the operation in DoAction. Nothing in this class sets it, and while it is empty
        /// every result is an unchanged copy of the shorter input.
        /// </summary>
        protected string ArithmeticOperation = "";
        /// <summary>
        /// Created once and never cleared, so each DoAction appends to whatever earlier runs added.
        /// </summary>
        List<WeldMonitorCommonClasses.Model.DataVector> outputDataVectors = new List<WeldMonitorCommonClasses.Model.DataVector>();
        List<DataVector> dataVectors1;
        List<DataVector> dataVectors2;

        public WaveformArithmetic() : base()
        { }

        public IWaveformProvider IWP1 { get; set; }
        public IWaveformProvider IWP2 { get; set; }

        public override void DoAction()
        {
            try
            {
                // A null provider or null list becomes an empty list with a message, so the loop
                // below simply sees zero pairs.
                if (IWP1 != null)
                {
                    dataVectors1 = IWP1.GetWaveforms();
                    if (dataVectors1 == null)
                    {
                        dataVectors1 = new List<DataVector>();
                        this.ProcessMessage("Error from " + this.GetType().Name + ".  Waveform 1 has no waveforms");
                    }
                }
                else
                {
                    dataVectors1 = new List<DataVector>();
                    this.ProcessMessage("Error from " + this.GetType().Name + ".  Waveform 1 has no waveforms");
                }

                if (IWP2 != null)
                {
                    dataVectors2 = IWP2.GetWaveforms();
                    if (dataVectors2 == null)
                    {
                        dataVectors2 = new List<DataVector>();
                        this.ProcessMessage("Error from " + this.GetType().Name + ".  Waveform 2 has no waveforms");
                    }
                }
                else
                {
                    dataVectors2 = new List<DataVector>();
                    this.ProcessMessage("Error from " + this.GetType().Name + ".  Waveform 2 has no waveforms");
                }
                // GetWaveforms is called again here to repeat the null checks. A count mismatch is
                // reported but processing continues with the shorter count, so 3 and 2 waveforms
                // give 2 results.
                if (IWP1 != null &&
                    IWP1.GetWaveforms() != null &&
                    IWP2 != null &&
                    IWP2.GetWaveforms() != null)
                {
                    if (dataVectors1.Count != dataVectors2.Count)
                    {
                        this.ProcessMessage("Error from " + this.GetType().Name + ".  Different number of waveforms on Waveform 1 and Waveform 2");
                    }
                }

                int minWaveforms = dataVectors1.Count <= dataVectors2.Count ? dataVectors1.Count : dataVectors2.Count;
                for (int i = 0; i < minWaveforms; i++)
                {
                    DataVector dv1 = dataVectors1[i];
                    DataVector dv2 = dataVectors2[i];

                    if (dv2.DataRateHz != dv1.DataRateHz)
                    {
                        // An empty placeholder keeps output index i matched to input pair i when
                        // the rates differ.
                        this.outputDataVectors.Add(new DataVector());
                        this.ProcessMessage("Error from " + this.GetType().Name + ".  Waveform 1 and Waveform 2 waveforms have different data rates");
                    }
                    else
                    {
                        if (dv1.Data == null || dv2.Data == null)
                        {
                            if (dv1.Data == null)
                            {
                                // The empty array replaces Data on the input vector itself, not on
                                // a copy.
                                dv1.Data = new float[0];
                                this.ProcessMessage("Error from " + this.GetType().Name + ".  Waveform 1 waveform has no data");
                            }
                            if (dv2.Data == null)
                            {
                                dv2.Data = new float[0];
                                this.ProcessMessage("Error from " + this.GetType().Name + ".  Waveform 2 waveform has no data");
                            }
                        }
                        else
                        {
                            if (dv1.Data.Length != dv2.Data.Length)
                            {
                                this.ProcessMessage("Error from " + this.GetType().Name + ".  Waveform 1 and Waveform 2 waveforms have different data lengths");
                            }
                        }

                        int nPoints = 0;
                        DataVector dv;
                        // Output length is the shorter one: 100 and 80 points give a copy of
                        // Waveform 2 with 80 points. Equal lengths also copy Waveform 2, so its
                        // metadata carries over.
                        if (dv1.Data.Length < dv2.Data.Length)
                        {
                            dv = dv1.Copy();
                            nPoints = dv1.Data.Length;
                        }
                        else
                        {
                            dv = dv2.Copy();
                            nPoints = dv2.Data.Length;
                        }

                        switch (ArithmeticOperation)
                        {
                            case "Addition":
                                Addition(dv, dv1, dv2, nPoints);
                                break;
                            case "Subtraction":
                                Subtraction(dv, dv1, dv2, nPoints);
                                break;
                            case "Multiplication":
                                Multiplication(dv, dv1, dv2, nPoints);
                                break;
                            case "Division":
                                Division(dv, dv1, dv2, nPoints);
                                break;
                            default:
                                break;
                        }
                        // The result's channel name is blanked; other fields stay as Copy produced
                        // them.
                        dv.ChannelName = "";
                        outputDataVectors.Add(dv);
                    }
                }

            }
            catch (Exception e)
            {
                this.ProcessMessage("Error from " + this.GetType().Name + ".");
                logger.Error(e);
            }
        }

        /// <summary>
        /// When not yet run, this calls Action if no task exists and then blocks on
        /// CalculationTask. This is also how DoAction pulls results from upstream operations.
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
            return outputDataVectors;
        }

        /// <summary>
        /// Each index is written by exactly one iteration, so the parallel loop shares no state
        /// between iterations; nPoints must not exceed the length of any of the three arrays.
        /// </summary>
        public void Addition(DataVector dv, DataVector dv1, DataVector dv2, int nPoints)
        {
            Parallel.For(0, nPoints, i2 =>
            {
                dv.Data[i2] = dv1.Data[i2] + dv2.Data[i2];
            });
        }

        public void Subtraction(DataVector dv, DataVector dv1, DataVector dv2, int nPoints)
        {
            Parallel.For(0, nPoints, i2 =>
            {
                dv.Data[i2] = dv1.Data[i2] - dv2.Data[i2];
            });
        }

        public void Multiplication(DataVector dv, DataVector dv1, DataVector dv2, int nPoints)
        {
            Parallel.For(0, nPoints, i2 =>
            {
                dv.Data[i2] = dv1.Data[i2] * dv2.Data[i2];
            });
        }

        /// <summary>
        /// Float division by zero gives infinity or NaN rather than throwing.
        /// </summary>
        public void Division(DataVector dv, DataVector dv1, DataVector dv2, int nPoints)
        {
            Parallel.For(0, nPoints, i2 =>
            {
                dv.Data[i2] = dv1.Data[i2] / dv2.Data[i2];
            });
        }


        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            // Exactly two inputs are required, one on port 0 (Waveform 1) and one on port 1
            // (Waveform 2). The order matters for subtraction and division.
            if (f2.Inputs.Count != 2)
            {
                this.ProcessMessage("Error from " + this.GetType().Name + ".  Unexpected number of inputs: " + f2.Inputs.Count.ToString());
            }
            else
            {
                Guid fGuid = f2.Inputs.FirstOrDefault(x => x.OperationPortId == 0).OperationGuid;
                IWP1 = fList.Where(x => x.OperationGuid == fGuid).First().Operation as IWaveformProvider;
                Guid fGuid2 = f2.Inputs.FirstOrDefault(x => x.OperationPortId == 1).OperationGuid;
                IWP2 = fList.Where(x => x.OperationGuid == fGuid2).First().Operation as IWaveformProvider;
            }

        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
        }
    }
}
