/*
 * Produces a logically inverted copy of every waveform from one upstream waveform source. Each
 * sample is treated as a boolean, with zero as false and any other value as true, so [0, 2.5, 1]
 * becomes [1, 0, 0]. The node runs once on its task, and GetWaveforms waits for that task before
 * returning the list it built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    internal class VectorInvert : Operation, IWaveformProvider
    {
        public IWaveformProvider IBRP1 { get; set; }

        private List<DataVector> dataVectors;

        public override void DoAction()
        {
            try
            {
                // The list is created before any input is read, so a failure partway through
                // returns the waveforms finished so far rather than null.
                dataVectors = new List<DataVector>();

                List<DataVector> originalDataVectors = IBRP1.GetWaveforms();

                int count = originalDataVectors.Count;
                for (int i = 0; i < count; i++)
                {
                    DataVector dvOriginal = originalDataVectors[i];
                    int waveformLength = dvOriginal.Data.Length;

                    DataVector dv = dvOriginal.Copy();
                    // Each output waveform is stamped with the time of this calculation.
                    dv.CreatedWhen = DateTime.Now;

                    // Each iteration writes only index i2 of dv.Data and reads only the same index
                    // of the original, so the samples are computed independently.
                    Parallel.For(0, waveformLength, i2 =>
                    {
                        dv.Data[i2] = Convert.ToSingle(!Convert.ToBoolean(dvOriginal.Data[i2]));
                    });

                    dataVectors.Add(dv);
                }
            }
            catch (Exception e)
            {
                string className = GetType().Name;
                if (IBRP1 == null)
                {
                    ProcessMessage(className + ".  No input waveform.");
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
            if (f.Inputs.Count == 0)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + f.Inputs.Count);
                return;
            }

            // Only the port-0 input is used, and extra inputs are ignored. With no port-0 input,
            // FirstOrDefault yields null, reading OperationGuid throws, and FunctionSetup reports
            // it.
            Guid fGuid = f.Inputs.FirstOrDefault(x => x.OperationPortId == 0).OperationGuid;
            IBRP1 = fList.Where(x => x.OperationGuid == fGuid).First().Operation as IWaveformProvider;
        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {

        }
    }
}
