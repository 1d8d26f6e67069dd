/*
 * Takes the base-10 logarithm of each sample of one upstream waveform provider and returns renamed
 * copies. SetInputs binds the provider. DoAction copies each input vector, prefixes "Log " to its
 * name and units, then overwrites the copy's samples in parallel. GetWaveforms calls Action when
 * no CalculationTask exists and blocks on that task until the result is ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldMonitorCommonClasses.Model;
using System.Threading.Tasks;

namespace Operations.Model
{
    class LogFunction :Operation, IWaveformProvider, IDataVectorReader
    {
        public IWaveformProvider IDVP { get; set; }
        private List<DataVector> DataVectors1;
        private List<DataVector> DataVectors;
    
        public override void DoAction()
        {
            try
            {
                // Each run starts a new output list, so an earlier result is never appended to.
                DataVectors = new List<DataVector>();
                DataVectors1 = IDVP.GetWaveforms();
                foreach (var item in DataVectors1)
                {
                    DataVector dv2 = item.Copy();
                    dv2.Name = "Log " + dv2.Name;
                    dv2.Units = "Log " + dv2.Units;
                    DataVectors.Add(dv2);
                }
                // The outer loop covers vectors and the inner loop covers samples. Copy i1 is
                // paired with input i1 because the copies were added in input order.
                Parallel.For(0, DataVectors1.Count, i1 => {
                Parallel.For(0, DataVectors1[i1].Data.Length, i2 => {
                    // An input of 1000 becomes 3. An input of 0 gives negative infinity, and a
                    // negative input gives NaN, because Math.Log returns those values rather than
                    // throwing.
                    DataVectors[i1].Data[i2] = Convert.ToSingle(Math.Log(DataVectors1[i1].Data[i2], 10));
                });
                
                });
            }
            catch (Exception ex)
            {
                // Failures are only logged, and DataVectors keeps whatever was built before the
                // failure.
                logger.Error(ex);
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
            return DataVectors;
        }

        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            if (f2.Inputs.Count != 1)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + f2.Inputs.Count.ToString());
            }
            else
            {
                // The single input is expected on port 0. Its Guid finds the upstream node, and
                // the `as` cast leaves IDVP null if that node's Operation is not an
                // IWaveformProvider.
                var fGuid2 = f2.Inputs.FirstOrDefault(x => x.OperationPortId == 0).OperationGuid;

                IDVP = fList.Where(x => x.OperationGuid == fGuid2).First().Operation as IWaveformProvider;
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
