/*
 * Computes the count, sum, mean and sample standard deviation of each waveform from one upstream
 * waveform provider, over the whole record or over the StartTime to EndTime window. DoAction
 * stores one four-value row per waveform in ResultsList. GetResult runs the calculation once and
 * returns the column of those rows chosen by the requested port name.
 */
namespace Operations.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WeldMonitorCommonClasses.Model;
    using DataAcquisitionLayer.Model;
        
    class Statistics : Operation, IReceiver, IScalarProvider, IDataVectorReader
    {
        public IWaveformProvider IDVP { get; set; }

        public bool UseAllWaveformData { get; set; }

        public double StartTime { get; set; }

        public double EndTime { get; set; }

        /// <summary>
        /// Each row is {count, sum, mean, standard deviation} in that order, and GetResult's column
        /// numbers depend on it.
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
                        startIndex = Convert.ToInt32(StartTime * dataVector.DataRateHz);
                        // The window end is exclusive here, so StartTime 1 and EndTime 2 at 1000
                        // Hz cover samples 1000 to 1999, a count of 1000.
                        endIndex = Convert.ToInt32(EndTime * dataVector.DataRateHz);
                    }

                    // COUNT is clamped at 0 for a reversed window, but the divisions below use the
                    // raw difference.
                    double COUNT = endIndex - startIndex;
                    if (COUNT < 0.0) { COUNT = 0.0; }

                    double SUM = 0.0;
                    double AVE = 0.0;
                    double STD_DEV = 0.0;

                    // Example over the whole record [1, 2, 3]: COUNT 3, SUM 6, mean 2, squared
                    // deviations totalling 2, and standard deviation sqrt(2 / 2) = 1.
                    for (int index = startIndex; index < endIndex; index++)
                    {
                        SUM += dataVector.Data[index];
                    }
                    // An empty window divides 0 by 0 and gives NaN in double arithmetic rather
                    // than an exception.
                    AVE = SUM / (endIndex - startIndex);

                    double diffSqSum = 0;
                    for (int index = startIndex; index < endIndex; index++)
                    {
                        diffSqSum += (dataVector.Data[index] - AVE) * (dataVector.Data[index] - AVE);
                    }
                    
                    // The n-1 divisor gives the sample standard deviation, so a single-sample
                    // window divides 0 by 0 and yields NaN.
                    STD_DEV = Math.Sqrt(diffSqSum / (endIndex - startIndex - 1));

                    double[] results = { COUNT, SUM, AVE, STD_DEV };

                    ResultsList.Add(results);
                }
            }
            catch (Exception ex)
            {
                ProcessMessage("Error from " + GetType().Name + ".");
                logger.Error(ex);
            }
        }
        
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

            int indexResult=0;
            // An unrecognised port name falls to the default and returns the Count column.
            switch (portName)
            {
                case "Count":
                    indexResult = 0;
                    break;
                case "Sum":
                    indexResult = 1;
                    break;
                case "Average":
                    indexResult = 2;
                    break;
                case "Std. Dev.":
                    indexResult = 3;
                    break;
                default:
                    break;
            }
            
            List<double> results = new List<double> { };

            for (int index = 0; index < ResultsList.Count; index++)
            {
                results.Add(ResultsList[index][indexResult]);
            }

            return results;
        }
        
        public List<DataVector> GetDataVectorsForVisualEditor()
        {
            return null;
        }
        
        public override void SetInputs(ExecutableOperationData operationData, List<ExecutableOperationData> operationDataList)
        {
            // Exactly one input, at port id 0, is bound. Any other count only raises a message and
            // leaves IDVP as it was.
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
            // All three keys are required by the indexer. Failed parses give false or 0, and
            // EndTime becomes 0 rather than StartTime because the shared local is overwritten.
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
