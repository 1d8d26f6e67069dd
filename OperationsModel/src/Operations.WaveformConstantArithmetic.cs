/*
 * Applies a per-waveform constant to every point of each input waveform, with addition,
 * subtraction, multiplication or division. SetInputs takes the waveforms from port 0 and a scalar
 * provider from port 1, remembering that port's name to pick the scalar list. DoAction pairs
 * waveform i with constant i and writes each result into a copy of the waveform. Output
 * accumulates in outputDataVectors for GetWaveforms, which runs the calculation first if needed.
 */
using DataAcquisitionLayer.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    class WaveformConstantArithmetic : Operation, IWaveformProvider, IDataVectorReader, IScalarReader
    {
        /// <summary>
        /// Nothing in this class sets it; while it is empty, every output is an unchanged copy of
        /// its input.
        /// </summary>
        protected string ArithmeticOperation = "";
        /// <summary>
        /// Created once and never cleared, so repeated runs append further results.
        /// </summary>
        List<WeldMonitorCommonClasses.Model.DataVector> outputDataVectors = new List<WeldMonitorCommonClasses.Model.DataVector>();
        List<DataVector> dataVectors1;

        /// <summary>
        /// Source port name recorded by SetInputs and passed to GetResult to choose which result
        /// list to read.
        /// </summary>
        internal string portName = "";

        public WaveformConstantArithmetic() : base()
        { }

        public IScalarProvider ISP { get; set; }
        public IWaveformProvider IDVP { get; set; }

        public override void DoAction()
        {
            try
            {
                // A null IDVP or ISP throws here, and the catch reports it.
                dataVectors1 = IDVP.GetWaveforms();
                List<double> dataList = ISP.GetResult(portName);

                if (dataVectors1 != null)
                {
                    for (int i = 0; i < dataVectors1.Count; i++)
                    {
                        DataVector dv1 = dataVectors1[i];
                        double cnst = 0;
                        // Constants pair by index and the last one repeats: 3 waveforms with
                        // constants [2, 5] use 2, 5 and 5. An empty constant list makes the index
                        // −1, which throws into the catch.
                        if (i < dataList.Count)
                        {
                            cnst = dataList[i];
                        }
                        else
                        {
                            cnst = dataList[dataList.Count - 1];
                        }

                        // The matched operation writes every index of the copy from 0 up to the
                        // input's length.
                        DataVector dv = dv1.Copy();
                        switch (ArithmeticOperation)
                        {
                            case "Addition":
                                Addition(dv, dv1, cnst, dv1.Data.Length);
                                break;
                            case "Subtraction":
                                Subtraction(dv, dv1, cnst, dv1.Data.Length);
                                break;
                            case "Multiplication":
                                Multiplication(dv, dv1, cnst, dv1.Data.Length);
                                break;
                            case "Division":
                            Division(dv, dv1, cnst, dv1.Data.Length);
                                break;
                            default:
                                break;
                        }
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

        public void Addition(DataVector dv, DataVector dv1, double cnst1, int nPoints)
        {
            Parallel.For(0, nPoints, i2 =>
            {
                // The double constant is narrowed to float on every point before the arithmetic.
                dv.Data[i2] = dv1.Data[i2] + Convert.ToSingle(cnst1);
            });
        }

        public void Subtraction(DataVector dv, DataVector dv1, double cnst1, int nPoints)
        {
            Parallel.For(0, nPoints, i2 =>
            {
                dv.Data[i2] = dv1.Data[i2] - Convert.ToSingle(cnst1);
            });
        }

        public void Multiplication(DataVector dv, DataVector dv1, double cnst1, int nPoints)
        {
            Parallel.For(0, nPoints, i2 =>
            {
                dv.Data[i2] = dv1.Data[i2] * Convert.ToSingle(cnst1);
            });
        }

        public void Division(DataVector dv, DataVector dv1, double cnst1, int nPoints)
        {
            Parallel.For(0, nPoints, i2 =>
            {
                // A zero constant gives infinity or NaN points instead of an exception.
                dv.Data[i2] = dv1.Data[i2] / Convert.ToSingle(cnst1);
            });
        }

        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            // Exactly two inputs are required: port 0 must be the waveform source and port 1 the
            // scalar source.
            if (f2.Inputs.Count != 2)
            {
                this.ProcessMessage("Error from " + this.GetType().Name + ".  Unexpected number of inputs: " + f2.Inputs.Count.ToString());
            }
            else
            {
                Guid fGuid = f2.Inputs.FirstOrDefault(x=>x.OperationPortId == 0).OperationGuid;
                IDVP = fList.Where(x => x.OperationGuid == fGuid).First().Operation as IWaveformProvider;

                OperationPort op = f2.Inputs.FirstOrDefault(x => x.OperationPortId == 1);
                Guid fGuid2 = op.OperationGuid;
                ISP = fList.Where(x => x.OperationGuid == fGuid2).First().Operation as IScalarProvider;
                portName = op.OperationPortName;
            }

        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
        }
    }
}
