/*
 * Differentiates each waveform from one upstream waveform provider. It takes the forward
 * difference between neighbouring samples and multiplies by the sample rate, then offers the
 * results as waveforms of its own. SetInputs binds the single input, DoAction builds one derived
 * vector per input vector, and GetWaveforms runs the calculation on first request and returns the
 * collected list.
 */
namespace Operations.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WeldMonitorCommonClasses.Model;
    using DataAcquisitionLayer.Model;

    class Derivative : Operation, IReceiver, IWaveformProvider, IDataVectorReader
    {
        public IWaveformProvider IDVP { get; set; }

        public bool UseAllWaveformData { get; set; }

        public double StartTime { get; set; }

        public double EndTime { get; set; }

        /// <summary>
        /// Filled by DoAction in input order and returned by reference from GetWaveforms.
        /// </summary>
        private List<DataVector> outputDataVectors = new List<DataVector>();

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

                    startIndex = 0;
                    endIndex = dataVector.Data.Length;

                    // An n-sample waveform gives n-1 differences. The clamp keeps an empty
                    // waveform from producing a negative array size.
                    int length = endIndex-startIndex-1;
                    if (length < 0) { length = 0; }

                    float[] diffWaveform = new float[length];

                    int index3 = 0;
                    for (int index = startIndex; index < endIndex-1; index++)
                    {
                        // Multiplying by DataRateHz divides by the sample spacing; for example,
                        // samples [0, 1, 4] at 1000 Hz give [1000, 3000].
                        diffWaveform[index3++] = (dataVector.Data[index+1] - dataVector.Data[index])* dataVector.DataRateHz;
                    }

                    // The copy keeps the input vector's other fields; only the copy's Data is
                    // replaced with the differences.
                    DataVector v = dataVector.Copy();
                    v.Data = diffWaveform;

                    outputDataVectors.Add(v);
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining waveforms, but vectors already added stay in
                // the output.
                ProcessMessage("Error from " + GetType().Name + ".");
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

            return outputDataVectors;
        }

        public List<DataVector> GetDataVectorsForVisualEditor()
        {
            return null;
        }

        /// <summary>
        /// Exactly one input, at port id 0, is bound. An operation that is not an IWaveformProvider
        /// leaves IDVP null, which makes DoAction throw into its handler.
        /// </summary>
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

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            bool useAllWaveformData = false;
            // Each key must exist or the dictionary indexer throws KeyNotFoundException. Text that
            // fails to parse gives false or 0. The startTime local is reused for EndTime, so a
            // failed parse sets EndTime to 0 rather than to StartTime.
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
