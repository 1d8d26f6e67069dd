/*
 * Produces a copy of each input waveform with a running maximum or minimum applied over a window
 * given in milliseconds. SetInputs resolves the single provider on port 0, and LoadParameters
 * reads the window length and the type. DoAction copies the inputs and fills the copies through
 * Calculations. GetWaveforms starts the run if needed, waits for it, and returns the copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OperationsCommon.Model;
using WeldMonitorCommonClasses.Model;
using WeldMonitorAnalysis.Model;

namespace Operations.Model
{
    public class Convolution : Operation, IDataVectorReader, IWaveformProvider
    {
        public int ConvolutionInterval { get; set; } = 0;
        public string ConvolutionType { get; set; } = "Max";
        public IWaveformProvider IDVP { get; set; }
        /// <summary>
        /// Input vectors exactly as the provider returns them; they are only read, as the source.
        /// </summary>
        List<DataVector> DataVectors1;
        /// <summary>
        /// Copies that receive the results; this is the list GetWaveforms returns.
        /// </summary>
        List<DataVector> DataVectors;

        public override void DoAction()
        {
            try
            {
                DataVectors = new List<DataVector>();
                DataVectors1 = IDVP.GetWaveforms();
                // Copying first keeps the provider's vectors untouched. For a type other than Max
                // or Min, the copies are returned unchanged.
                foreach (DataVector dataVector in DataVectors1)
                {
                    DataVector dataVectorCopy = dataVector.Copy();
                    DataVectors.Add(dataVectorCopy);
                }
                // Window width in points is the rate in Hz times the interval in milliseconds,
                // divided by 1000; for example, 10000 Hz and 5 ms give 50 points. The first
                // vector's rate is used for all vectors, and an empty input list throws here and
                // is logged in the catch.
                int convolutionIntervalPts = Convert.ToInt32((DataVectors1[0].DataRateHz) * Convert.ToSingle(ConvolutionInterval) / 1000.0);
                Calculations calcs = new Calculations();
                if (ConvolutionType == "Max")
                {
                    // Each vector is handled by its own iteration, which reads DataVectors1[i] and
                    // writes only DataVectors[i], so iterations don't share output data.
                    System.Threading.Tasks.Parallel.For(0, DataVectors1.Count, i =>
                    {
                        calcs.FillMaxData(DataVectors1[i].Data, DataVectors[i].Data, 0, DataVectors1[i].Data.Length, convolutionIntervalPts);
                    });
                }
                else
                {
                    if (ConvolutionType == "Min")
                    {
                        System.Threading.Tasks.Parallel.For(0, DataVectors1.Count, i =>
                        {
                            calcs.FillMinData(DataVectors1[i].Data, DataVectors[i].Data, 0, DataVectors1[i].Data.Length, convolutionIntervalPts);
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                // The provider is queried again only to decide whether to post the no-input
                // message.
                if (IDVP == null || IDVP.GetWaveforms().Count == 0)
                {
                    ProcessMessage("Error from " + GetType().Name + ".  No input waveform.");
                }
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

        public override void SetInputs(ExecutableOperationData fData, List<ExecutableOperationData> functionList)
        {
            if (fData.Inputs.Count != 1)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + fData.Inputs.Count.ToString());
            }
            else
            {
                // The provider is looked up by the guid of the input on port 0 within the full
                // list of operations.
                Guid fGuid1 = fData.Inputs.FirstOrDefault(x => x.OperationPortId == 0).OperationGuid;
                IDVP = functionList.Where(x => x.OperationGuid == fGuid1).First().Operation as IWaveformProvider;
            }
        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            try
            {
                // Both keys are required, and a missing key or a non-integer interval posts a
                // message. Because the type is assigned first, a bad interval leaves the new type
                // paired with the old interval.
                ConvolutionType = parameters["ConvolutionType"];
                ConvolutionInterval = Convert.ToInt32(parameters["ConvolutionInterval"]);
            }
            catch
            {
                ProcessMessage("Error from " + GetType().Name + ".  Parameter error.");
            }
        }
    }
}
