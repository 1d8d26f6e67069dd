/*
 * Integrates each waveform from one upstream waveform provider with the trapezoidal rule, over the
 * whole record or over the StartTime to EndTime window. It exposes one area per waveform as a
 * scalar result. SetInputs binds the single input and LoadParameters sets the window. DoAction
 * fills ResultsList, and GetResult runs the calculation once and flattens it into a list.
 */
namespace Operations.Model
{ 
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WeldMonitorCommonClasses.Model;
    using DataAcquisitionLayer.Model;

    class Integration : Operation, IReceiver, IScalarProvider, IDataVectorReader
    {
        public IWaveformProvider IDVP { get; set; }

        public bool UseAllWaveformData { get; set; }

        public double StartTime { get; set; }

        public double EndTime { get; set; }

        /// <summary>
        /// Each entry is a one-element array holding one waveform's integral, in input order.
        /// </summary>
        private List<double[]> ResultsList { get; set; } = new List<double[]>();

        public override void DoAction()
        {
            try
            {
                List<DataVector> dataVectors = IDVP.GetWaveforms();

                for (int waveformIndex = 0; waveformIndex < dataVectors.Count; waveformIndex++)
                {
                    DataVector dataVector = dataVectors[waveformIndex];

                    int startIndex;
                    int endIndex;

                    if (UseAllWaveformData)
                    {
                        startIndex = 0;
                        endIndex = dataVector.Data.Length;
                    }
                    else
                    {
                        // Convert.ToInt32 rounds to the nearest integer, with ties going to the
                        // even number, so StartTime 0.0015 s at 1000 Hz gives sample 2.
                        startIndex = Convert.ToInt32(StartTime * dataVector.DataRateHz);
                        // One is added to the end sample index because the loop stops one short
                        // of endIndex. For example, EndTime 2 at 1000 Hz gives endIndex 2001. No
                        // bound check against Data.Length is made, so the error handler below
                        // catches an out-of-range index.
                        endIndex = Convert.ToInt32(EndTime * dataVector.DataRateHz) + 1;
                    }

                    double timeDelta = 1.0f / dataVector.DataRateHz;
                    double sum = 0;

                    // With the whole record, endIndex is Data.Length, so the last pair used is the
                    // final two samples. Fewer than two samples leave the sum at 0.
                    for (int index = startIndex; index < endIndex-1; index++)
                    {
                        // The added half-difference makes each term the mean of two adjacent
                        // samples times the sample spacing; for example, samples [0, 2, 4] at 10
                        // Hz give (1 + 3) × 0.1 = 0.4.
                        sum += (dataVector.Data[index] + 0.5 * (dataVector.Data[index + 1] - dataVector.Data[index]))*timeDelta;
                    }

                    double[] results = { sum };

                    ResultsList.Add(results);
                }
            }
            catch (Exception ex)
            {
                ProcessMessage("Error from " + GetType().Name + ".");
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// portName is not used. The list has one value per ResultsList entry, so a failure partway
        /// through DoAction gives fewer values than there are input waveforms.
        /// </summary>
        public List<double> GetResult(string portName)
        {
            if (!HasRun)
            {
                if (CalculationTask == null)
                {
                    Action();
                }
                CalculationTask.Wait();
            }

            List<double> results = new List<double> { };

            for (int index = 0; index < ResultsList.Count; index++)
            {
                results.Add(ResultsList[index][0]);
            }

            return results;
        }
        
        public List<DataVector> GetDataVectorsForVisualEditor()
        {
            return null;
        }

        public override void SetInputs(ExecutableOperationData operationData, List<ExecutableOperationData> operationDataList)
        {
            if (operationData.Inputs.Count != 1)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + operationData.Inputs.Count.ToString());
            }
            else
            {
                OperationPort operationPort = operationData.Inputs.FirstOrDefault(x => x.OperationPortId == 0);
                Guid fGuid = operationPort.OperationGuid;
                                
                IDVP = operationDataList.Where(x => x.OperationGuid == fGuid).First().Operation as IWaveformProvider;
            }

        }

        /// <summary>
        /// All three keys must be present. Unparsable text gives false or 0, and a failed EndTime
        /// parse gives 0 because the reused local is overwritten.
        /// </summary>
        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            bool useAllWaveformData = false;
            Boolean.TryParse(parameters["UseAllWaveformData"], out useAllWaveformData);
            UseAllWaveformData = useAllWaveformData;

            double startTime = 0;
            Double.TryParse(parameters["StartTime"], out startTime);
            StartTime = startTime;

            Double.TryParse(parameters["EndTime"], out startTime);
            EndTime = startTime;
        }


    }
}
