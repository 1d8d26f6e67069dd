/*
 * Builds one waveform in which each sample is the largest value at that index across all waveforms
 * from a single upstream provider. SetInputs wires in the provider, and DoAction pulls its
 * waveforms, running it if needed, then folds them into a copy of the first. GetWaveforms lets
 * later steps pull the result in the same lazy way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.Model.DataAccess;

namespace Operations.Model
{
    class MaxCurve : Operation, IWaveformProvider, IDataVectorReader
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

                // Pulls from the upstream provider, which runs that step first if it has not run
                // yet.
                DataVectors1 = IDVP.GetWaveforms();
                dv1Copy = DataVectors1[0].Copy();
                // The length comes from the first waveform, so every other waveform must be at
                // least that long; inputs [1,5,2] and [3,4,6] give [3,5,6].
                for (int i = 0; i < dv1Copy.Data.Length; i++)
                {
                    for (int j = 1; j < DataVectors1.Count; j++)
                    {
                        if (DataVectors1[j].Data[i] > dv1Copy.Data[i])
                        {
                            dv1Copy.Data[i] = DataVectors1[j].Data[i];
                        }
                    }
                }
                DataVectors.Add(dv1Copy);
            }
            catch (Exception e)
            {
                // An empty input list or a waveform that is too short ends up here, and
                // DataVectors stays empty.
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

        public List<DataVector> GetDataVectorsForVisualEditor()
        {
            // Returns the result of the last run without running the step, so it is null before
            // any run.
            return DataVectors;

        }

        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            // Exactly one input is accepted, and it is expected on port 0.
            if (f2.Inputs.Count != 1)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + f2.Inputs.Count);
                return;
            }
            Guid fGuid = f2.Inputs.FirstOrDefault(x => x.OperationPortId == 0).OperationGuid;
            IDVP = fList.Where(x => x.OperationGuid == fGuid)
                    .First().Operation as IWaveformProvider;
        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
        }
    }
}
