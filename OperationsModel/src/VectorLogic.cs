/*
 * Combines two upstream waveform lists pair by pair, applying AND, OR or XOR to each pair of
 * samples treated as booleans and writing 1 or 0. SetInputs wires port 0 and port 1 as the first
 * and second sources, and LoadParameters reads the function name. DoAction runs once on this
 * node's task after pulling both upstream lists, and GetWaveforms waits for it before returning
 * the result list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    public class VectorLogic : Operation, IWaveformProvider
    {
        public IWaveformProvider IBRP1 { get; set; }
        public IWaveformProvider IBRP2 { get; set; }
        public string LogicFunction { get; set; }

        private List<DataVector> dataVectors;

        public override void DoAction()
        {
            try
            {
                dataVectors = new List<DataVector>();
                List<DataVector> dataVectors1;
                List<DataVector> dataVectors2;

                dataVectors1 = IBRP1.GetWaveforms();
                dataVectors2 = IBRP2.GetWaveforms();

                // Waveforms must be same length to perform logic, else truncate.
                int numberOfWaveforms = (dataVectors1.Count < dataVectors2.Count) ? dataVectors1.Count : dataVectors2.Count;

                // Waveforms are paired by position, so lists of 4 and 3 waveforms give 3 outputs.
                for (int i = 0; i < numberOfWaveforms; i++)
                {
                    DataVector dv1 = dataVectors1[i];
                    DataVector dv2 = dataVectors2[i];

                    // The sample count is that of the shorter waveform in the pair, so 100 and 80
                    // samples give 80.
                    int waveformLength = (dv1.Data.Length < dv2.Data.Length) ? dv1.Data.Length : dv2.Data.Length;

                    // The output starts as a copy of the shorter waveform, or of dv2 when the
                    // lengths are equal, so writing waveformLength samples stays within its Data
                    // array.
                    DataVector dv = (dv1.Data.Length < dv2.Data.Length) ? dv1.Copy() : dv2.Copy();
                    dv.CreatedWhen = DateTime.Now;

                    // An unrecognised or null function leaves dv as an unchanged copy of the
                    // shorter input, and it is still added below.
                    switch (LogicFunction)
                    {
                        case "AND":
                            Parallel.For(0, waveformLength, i2 =>
                            {
                                // Any non-zero sample counts as true, so samples 0.0 and 3.2 give
                                // 0 under AND and 1 under OR and XOR.
                                dv.Data[i2] = Convert.ToSingle(Convert.ToBoolean(dv1.Data[i2]) && Convert.ToBoolean(dv2.Data[i2]));
                            });

                            break;

                        case "OR":
                            Parallel.For(0, waveformLength, i2 =>
                            {
                                dv.Data[i2] = Convert.ToSingle(Convert.ToBoolean(dv1.Data[i2]) || Convert.ToBoolean(dv2.Data[i2]));
                            });

                            break;

                        case "XOR":
                            Parallel.For(0, waveformLength, i2 =>
                            {
                                dv.Data[i2] = Convert.ToSingle(Convert.ToBoolean(dv1.Data[i2]) ^ Convert.ToBoolean(dv2.Data[i2]));
                            });

                            break;
                    }

                    dataVectors.Add(dv);
                }
            }
            catch (Exception e)
            {
                string className = GetType().Name;
                if (IBRP1 == null)
                {
                    ProcessMessage(className + ".  Input 1 is null.");
                }
                if (IBRP2 == null)
                {
                    ProcessMessage(className + ".  Input 2 is null.");
                }
                if (string.IsNullOrEmpty(LogicFunction))
                {
                    ProcessMessage(className + ".  Logic function not specified.");
                }
                ProcessMessage(className + ".  Calculation error.");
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

            return dataVectors;
        }

        public override void SetInputs(ExecutableOperationData f, List<ExecutableOperationData> fList)
        {
            // Exactly two inputs are required. Otherwise both sources stay null and DoAction
            // reports them.
            if (f.Inputs.Count != 2)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + f.Inputs.Count);
                return;
            }

            Guid fGuid = f.Inputs.FirstOrDefault(x => x.OperationPortId == 0).OperationGuid;
            IBRP1 = fList.Where(x => x.OperationGuid == fGuid).First().Operation as IWaveformProvider;
            fGuid = f.Inputs.FirstOrDefault(x => x.OperationPortId == 1).OperationGuid;
            IBRP2 = fList.Where(x => x.OperationGuid == fGuid).First().Operation as IWaveformProvider;
        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            // A missing key throws KeyNotFoundException, which FunctionSetup catches and reports.
            LogicFunction = parameters["LogicFunction"];
        }
    }
}
