/*
 * Attaches one list of user-defined property values to every waveform from an upstream provider,
 * then acts as a waveform provider itself for later operations. SetInputs needs exactly two
 * inputs: port 0 supplies the properties and port 1 the waveforms. GetWaveforms runs the operation
 * on demand when it has not yet run, then returns the stored vectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    class SetWaveformProperties : Operation, IWaveformPropertyValueReader, IDataVectorReader, IWaveformProvider
    {
        public IWaveformPropertyProvider WaveformPropertyValueProvider { get; set; }
        public IWaveformProvider IDVP { get; set; }
        
        /// <summary>
        /// Stays null until DoAction gets a result from IDVP. A failure before that point leaves
        /// the earlier value unchanged.
        /// </summary>
        List<DataVector> dataVectors;

        public override void DoAction()
        {
            try
            {
                List<WaveformPropertyValue> lwpt = WaveformPropertyValueProvider.GetWaveformProperties();
                dataVectors = IDVP.GetWaveforms();
                foreach (DataVector d in dataVectors)
                {
                    // Every vector receives the same list reference, so a change made through one
                    // vector is seen by all of them.
                    d.UserDefinedProperties = lwpt;
                }
                // More than one vector is accepted. The count is only noted in the log.
                if (dataVectors.Count > 1)
                {
                    logger.Info("Multiple data vectors passed to SetWaveformProperties, " + dataVectors.Count.ToString());
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        public List<DataVector> GetWaveforms()
        {
            // When the operation has not run, Action is called if no task exists yet, and the call
            // then blocks on CalculationTask.
            if (!HasRun)
            {
                if (CalculationTask == null)
                {
                    this.Action();
                }
                CalculationTask.Wait();
            }

            return dataVectors;
        }

        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            Guid fGuid2;
            // Any count other than two is reported, and no inputs are assigned.
            if (f2.Inputs.Count != 2)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + f2.Inputs.Count.ToString());
                return;
            }
            fGuid2 = f2.Inputs.FirstOrDefault(x => x.OperationPortId == 0).OperationGuid;
            WaveformPropertyValueProvider = fList.Where(x => x.OperationGuid == fGuid2).First().Operation as IWaveformPropertyProvider;
            fGuid2 = f2.Inputs.FirstOrDefault(x => x.OperationPortId == 1).OperationGuid;
            IDVP = fList.Where(x => x.OperationGuid == fGuid2).First().Operation as IWaveformProvider;
        }

        /// <summary>
        /// No parameters are read.
        /// </summary>
        public override void LoadParameters(Dictionary<string, string> parameters)
        {
        }
    }
}
