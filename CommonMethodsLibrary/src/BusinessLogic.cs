/*
 * Receives the data acquisition layer's events for one recording and turns them into status and
 * progress values on the shared weld monitor state. A sample header stores the sample, and
 * data-received events turn byte counts into elapsed seconds. At the end of a sample, the current
 * operation parameters and variable values are gathered and posted as one tuple to
 * AnalysisHelper.ExecuteAnalysis on UiContext. UiContext must be set before the first sample ends,
 * and DataReceived needs a header to have arrived first.
 */
using System;
using System.Threading;
using System.Collections.Generic;

using Operations.Model;
using DataAcquisitionLayer.Model;
using NLog;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.ViewModel;
using OperationParametersDictionary = System.Collections.Generic.Dictionary<string, string>;
using OperationVariablesDictionary = System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.Dictionary<string, string>>;
using VariableListDictionary = System.Collections.Generic.Dictionary<string, string>;


namespace CommonMethodsLibrary
{
    /// <summary>
    /// Handles events from the data acquisition layer. When a sample ends, it posts the analysis
    /// to the UI thread (UiContext), which owns the results windows and plots.
    /// </summary>
    public class BusinessLogic
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set by SampleHeaderReceived and read by DataReceived and EndOfSample(); each new header
        /// replaces it.
        /// </summary>
        private Samplev1 sample;
        /// <summary>
        /// One helper serves all samples, so its Gcvm and Sample persist between runs.
        /// </summary>
        private AnalysisHelper analysisHelper = new AnalysisHelper();

        public GraphContainerViewModel Gcvm { get; set; }
        public WeldMonitorState WeldMonitorState { get; set; }
        public SynchronizationContext UiContext
        {
            get; set;
        }


        /// <summary>
        /// When the weld duration comes from an operation parameter, the value at the sequence
        /// number after the lowest one for that parameter becomes the acquisition duration.
        /// Example: a lowest sequence number of 4 reads entry 5. An empty value leaves the duration
        /// unchanged, and a non-numeric one is logged.
        /// </summary>
        public void SampleDataAcquisitionStarted(object sender, EventArgs e)
        {
            DataAcquisitionLayerStatic.DataAcquisitionLayer.Signal(false);

            WeldMonitorStateStatic.WeldMonitorState.StatusMessage = "Receiving data ...";

            if (WeldMonitorStateStatic.WeldMonitorState.WeldDurationFromOperationParameter)
            {
                var sequenceNumber = OperationParameterRepository.GetLowestSequenceNumberForKey(WeldMonitorStateStatic.WeldMonitorState.WeldDurationParameterId);
                sequenceNumber = sequenceNumber + 1;
                var strVal = OperationParameterRepository.GetKvp(WeldMonitorStateStatic.WeldMonitorState.WeldDurationParameterId, sequenceNumber);
                try
                {
                    if (!string.IsNullOrEmpty(strVal))
                    {
                        // The parameters are read, changed and assigned back through the property
                        // setter.
                        var temp = DataAcquisitionLayerStatic.DataAcquisitionLayer.DataAcquisitionParameters;
                        temp.Duration = System.Convert.ToDouble(strVal);
                        DataAcquisitionLayerStatic.DataAcquisitionLayer.DataAcquisitionParameters = temp;
                    }
                }
                catch (Exception ex1)
                {
                    logger.Error("Error setting data acquisition parameters in data acquisition layer during data acquisition");
                    logger.Error(ex1);
                }
            }
        }

        public void SampleHeaderReceived(object sender,
            EventArgs e)
        {
            // An argument of any other EventArgs type makes the as-cast null and throws here.
            sample = (e as DataAcquisitionEventArgs).Sample;
        }

        public void DataReceived(object sender,
            EventArgs e)
        {
            var numberOfBytes = (e as DataAcquisitionEventArgs).NumberOfBytesReceived;
            // Elapsed time scales the received share of the data by the weld duration. Example:
            // 500 of 2000 bytes with a 4 second duration gives 1 s, shown as "1 of 4 seconds".
            // Float division turns a zero data size into infinity or NaN rather than an exception,
            // and the state is updated only when the duration is positive.
            var timeInSeconds = (float)((float)numberOfBytes / (float)sample.DataSizeBytes * sample.WeldDuration);
            if (sample.WeldDuration > 0)
            {
                var roundedTimeInSeconds = Math.Round(timeInSeconds, 2);
                var actualRecordDurationInSeconds = Math.Round(Convert.ToDouble(sample.WeldDuration), 2);
                var progressBarMessage = roundedTimeInSeconds.ToString() + " of " + actualRecordDurationInSeconds.ToString() + " seconds";

                WeldMonitorStateStatic.WeldMonitorState.ElapsedRecordingTimeInSeconds = roundedTimeInSeconds;
                WeldMonitorStateStatic.WeldMonitorState.RecordDurationInSeconds = actualRecordDurationInSeconds;
                WeldMonitorStateStatic.WeldMonitorState.ProgressBarMessage = progressBarMessage;
            }
        }

        public void EndOfSample(object sender,
            EventArgs e)
        {
            DebugStopWatch.Start();

            // Events that carry a sample use a copy of it; all others fall back to the sample from
            // the last header.
            if (e is DataAcquisitionEventArgs)
            {
                EndOfSample((e as DataAcquisitionEventArgs).MultiSample);
            }
            else
            {
                EndOfSample();
            }
        }

        /// <summary>
        /// The shared analysisHelper runs once per posted sample; samples ending close together
        /// are analysed one after the other on the UI thread.
        /// </summary>
        public void EndOfSample()
        {
            // The header's sample object itself is handed over, not a copy.
            analysisHelper.Sample = sample;

            // IMPORTANT: Must set the graph container view model here.
            if (analysisHelper.Gcvm == null)
            {
                // Only applied while the helper's Gcvm is null, so once it holds a value, later
                // changes to Gcvm here do not reach it.
                analysisHelper.Gcvm = Gcvm;
            }

            // The parameters and both variable sets are read on the calling thread before the
            // post, so the analysis gets the values that are current at the end of this sample.
            // WaveformPropertyRepository is given the parameters before GetValues is called.
            var operationParameters = OperationParameterRepository.GetCurrentOperationParameters();
            var listVariableNamesAndValues = VariableRepository.GetValues(operationParameters);
            WaveformPropertyRepository.OperationParameters = operationParameters;
            var variableNamesAndValues = WaveformPropertyRepository.GetValues();

            var tuple = new Tuple<OperationParametersDictionary, OperationVariablesDictionary, VariableListDictionary>(
                operationParameters, variableNamesAndValues, listVariableNamesAndValues);

            // Execute the analysis operations
            UiContext.Post(analysisHelper.ExecuteAnalysis, tuple);

            // Post returns without waiting, so this status is set before the analysis has run.
            WeldMonitorStateStatic.WeldMonitorState.StatusMessage = "Sample completed";
        }

        public void EndOfSample(Samplev1 sample1)
        {
            // Copy gives the helper its own sample object, apart from the one held by the event
            // arguments.
            analysisHelper.Sample = sample1.Copy();

            // IMPORTANT: Must set the graph container view model here.
            if (analysisHelper.Gcvm == null)
            {
                analysisHelper.Gcvm = Gcvm;
            }
            var operationParameters = OperationParameterRepository.GetCurrentOperationParameters();
            var listVariableNamesAndValues = VariableRepository.GetValues(operationParameters);
            WaveformPropertyRepository.OperationParameters = operationParameters;
            var variableNamesAndValues = WaveformPropertyRepository.GetValues();

            var tuple = new Tuple<OperationParametersDictionary, OperationVariablesDictionary, VariableListDictionary>(
                operationParameters, variableNamesAndValues, listVariableNamesAndValues);

            // Execute the analysis operations
            UiContext.Post(analysisHelper.ExecuteAnalysis, tuple);

            WeldMonitorStateStatic.WeldMonitorState.StatusMessage = "Sample completed";
        }

        /// <summary>
        /// Re-enables the settings menu and clears the progress and status values once acquisition
        /// stops.
        /// </summary>
        public void DataAcquisitionStopped(object sender,
            EventArgs e)
        {
            WeldMonitorStateStatic.WeldMonitorState.SettingsMenuIsEnabled = true;
            WeldMonitorStateStatic.WeldMonitorState.IsDataAcquisitionInProgress = false;
            WeldMonitorStateStatic.WeldMonitorState.RecordDurationInSeconds = 0;
            WeldMonitorStateStatic.WeldMonitorState.ProgressBarMessage = "";
            WeldMonitorStateStatic.WeldMonitorState.StatusMessage = "";
        }
    }
}
