using System;
using System.Collections.Generic;
using System.Linq;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    /// <summary>
    /// Picks the waveform at a 1-based position from each input provider and outputs one copy per
    /// input.
    /// </summary>
    public class SelectWaveformByPosition : Operation, IWaveformProvider
    {
        private List<DataVector> DataVectors;

        /// <summary>
        /// Input Operation that provides the Data used in the calculations.
        /// </summary>
        public List<IWaveformProvider> LIDVP { get; set; }

        /// <summary>
        /// Specifies the spot weld number. Waveform position is an index of the spot weld+1
        /// </summary>
        public string WaveformPosition { get; set; }

        /// <summary>
        /// The method gets the waveform at the position that is selected at the input operation
        /// </summary>
        public override void DoAction()
        {
            try
            {
                DataVectors = new List<DataVector>();

                /* The waveform number is computed as: number-1
                 * The purpose of this is to have a waveform number that starts with 1 in the GUI, like waveform 1, waveform 2... 
                 * than the waveform number in the C# code starts with 0.
                */
                int waveformNumber = Convert.ToInt32(WaveformPosition) - 1;

                // Recover the waveform from the input comming from the previous operation.
                foreach (IWaveformProvider input in LIDVP)
                {
                    // Position 1 maps to index 0. A position beyond the input count throws and is
                    // only logged, so no user message is shown.
                    DataVectors.Add(input.GetWaveforms()[waveformNumber].Copy());
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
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

        public override void SetInputs(ExecutableOperationData operationData, List<ExecutableOperationData> operationDataList)
        {
            if (operationData.Inputs.Count != 1)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + operationData.Inputs.Count.ToString());
            }
            else
            {
                // Exactly one input is accepted, but it is kept in a list so that DoAction can
                // loop over it.
                LIDVP = new List<IWaveformProvider>();

                // Get the input operation (data) from the operation port data.
                foreach (OperationPort operationPort in operationData.Inputs)
                {
                    Guid guidData = operationPort.OperationGuid;

                    LIDVP.Add(operationDataList.Where(x => x.OperationGuid == guidData).First().Operation as IWaveformProvider);
                }
            }
        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {

            WaveformPosition = parameters["WaveformPosition"];
        }

    }
}
