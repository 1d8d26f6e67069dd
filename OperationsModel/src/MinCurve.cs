/*
 * Builds one waveform that holds, at each sample index, the smallest value among all waveforms
 * from one upstream provider. SetInputs picks that provider from the graph. DoAction pulls its
 * output and lowers a copy of the first waveform sample by sample, and GetWaveforms serves the
 * result to later steps, running this step on first demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.Model.DataAccess;




namespace Operations.Model
{
    class MinCurve : Operation, IWaveformProvider, IDataVectorReader
    {
        private List<DataVector> DataVectors1;
        private List<DataVector> DataVectors;
        
        public IWaveformProvider IDVP { get; set; }

        public override void DoAction()
        {
            try
            {
                DataVectors = new List<DataVector>();
                DataVector dv1Copy = new DataVector();

                DataVectors1 = IDVP.GetWaveforms();
                // The copy of the first waveform is the starting minimum, so the inner loop starts
                // at index 1; a single input waveform comes back as its own copy.
                dv1Copy = DataVectors1[0].Copy();
                // Inputs [4,2,7] and [3,5,1] give [3,2,1]; every other waveform must be at least
                // as long as the first.
                for (int i = 0; i < dv1Copy.Data.Length; i++)
                {
                    for (int j = 1; j < DataVectors1.Count; j++)
                    {
                        if(DataVectors1[j].Data[i] < dv1Copy.Data[i])
                        {
                            dv1Copy.Data[i] = DataVectors1[j].Data[i];
                        }
                    }
                }
                DataVectors.Add(dv1Copy);
            }
            catch (Exception e)
            {
                // Failures such as an empty input list are only logged, which leaves DataVectors
                // empty.
                logger.Error(e);
            }
        }

        public List<DataVector> GetWaveforms()
        {
            if (HasRun == false)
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
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + f2.Inputs.Count);
                return;
            }
            Guid fGuid = f2.Inputs.FirstOrDefault(x => x.OperationPortId == 0).OperationGuid;
            // The as cast gives null if the upstream step is not a waveform provider, and DoAction
            // then fails and logs it.
            IDVP = fList.Where(x => x.OperationGuid == fGuid)
                    .First().Operation as IWaveformProvider;
        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
        }
    }
}
