/*
 * Handles data-acquisition events for a weld sample and keeps the shared WeldMonitorState status,
 * progress and recording flags up to date. The header event stores the sample that later progress
 * and parameterless end-of-sample handling read, so it has to arrive before them. At end of
 * sample, the analysis helper is loaded with state, sample, graph view model and UI context. The
 * current parameters are read on the calling thread, and the analysis is posted to the UI context
 * from a task.
 */
using System;
using System.Threading.Tasks;

using WeldMonitorCommonClasses.Model;
using NLog;
using System.Collections.Generic;
using System.Windows;
using System.Threading;
using WeldMonitorCommonClasses.ViewModel;

namespace WeldMonitorDataAcquisition.Model
{
    public class BusinessLogic
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        public GraphContainerViewModel Gcvm { get; set; }
        public WeldMonitorState WeldMonitorState { get; set; }
        public SynchronizationContext UiContext { get; set; }

        /// <summary>
        /// Set by SampleHeaderReceived and read by DataReceived and the parameterless EndOfSample.
        /// </summary>
        Samplev1 sample;
        private AnalysisHelper analysisHelper = new AnalysisHelper();

        public void SampleDataAcquisitionStarted(object sender, EventArgs e)
        {
            DataAcquisitionLayerStatic.DataAcquisitionLayer.Signal(false);

            string statusMessage = "Receiving data ...";
            WeldMonitorState.StatusMessage = statusMessage;

            if (WeldMonitorState.WeldDurationFromInterface)
            {
                // Reads the duration stored one sequence number above the lowest for the
                // weld-duration parameter; for example, a lowest of 4 reads entry 5.
                int sequenceLow = OperationParameterRepository.GetLowestSequenceNumberForKey(WeldMonitorStateStatic.WeldMonitorState.WeldDurationParameterId);
                sequenceLow += 1;
                string myWeldDuration = OperationParameterRepository.GetKvp(WeldMonitorStateStatic.WeldMonitorState.WeldDurationParameterId, sequenceLow);

                try
                {
                    // A value that fails float conversion, or an error while sending, is
                    // swallowed: no probe definition is sent and acquisition carries on.
                    DataAcquisitionLayerStatic.DataAcquisitionLayer.SendNextProbeDef(Convert.ToSingle(myWeldDuration));
                }
                catch
                {
                }
            }
        }

        public void SampleHeaderReceived(object sender, EventArgs e)
        {
            sample = (e as DataAcquisitionEventArgs).Sample;
        }

        public void DataReceived(object sender, EventArgs e)
        {
            UInt32 numberOfBytesReceived = (e as DataAcquisitionEventArgs).NumberOfBytesReceived;

            // Scales the fraction of bytes received by the weld duration; for example, 500 of 2000
            // bytes with a 4 s weld gives 1.0 s. Float division means a DataSizeBytes of 0 gives
            // infinity or NaN rather than an exception.
            double elapsedSampleTime = (Convert.ToSingle(numberOfBytesReceived) / Convert.ToSingle(sample.DataSizeBytes)) * sample.WeldDuration;

            // Progress is published only when the weld duration is positive.
            if (sample.WeldDuration > 0)
            {
                double tempElapsedSampleTime = Math.Round(elapsedSampleTime, 2);
                double sampleDuration = Math.Round(Convert.ToDouble(sample.WeldDuration), 2);

                string progressMessage = tempElapsedSampleTime.ToString() + " of " + sampleDuration.ToString() + " seconds";

                WeldMonitorState.ElapsedRecordingTimeInSeconds = tempElapsedSampleTime;
                WeldMonitorState.RecordDurationInSeconds = sampleDuration;
                WeldMonitorState.ProgressBarMessage = progressMessage;
            }
        }

        public void EndOfSample(object sender, EventArgs e)
        {
            // DataAcquisitionEventArgs carries a MultiSample to analyse; any other args fall back
            // to the sample stored from the header.
            if(e is DataAcquisitionEventArgs)
            {
                EndOfSample((e as DataAcquisitionEventArgs).MultiSample);
            }
            else
            {
                EndOfSample();
            }

        }

        public void EndOfSample()
        {
            analysisHelper.WeldMonitorState = this.WeldMonitorState;
            analysisHelper.FileName = this.WeldMonitorState.CurrentOperations.Id;
            analysisHelper.Sample = sample;
            // Gcvm is handed over only once, so a later change to this.Gcvm doesn't reach the
            // helper.
            if (analysisHelper.Gcvm == null)
            {
                analysisHelper.Gcvm = Gcvm;
            }
            analysisHelper.UiContext = UiContext;

            // Parameters are captured here, before the posted analysis runs, so the analysis uses
            // the values current at end of sample.
            Dictionary<string, string> operationParameters = OperationParameterRepository.GetCurrentOperationParameters();
            Dictionary<string, string> autoincrementParameters = AutoIncrementValueRepository.GetValues();
            
            Task t1 = Task.Factory.StartNew(() =>
            {
                // The task only posts the work. ExecuteAnalysis runs on UiContext, and the status
                // below may be set before it starts.
                UiContext.Post(x => analysisHelper.ExecuteAnalysis(operationParameters, autoincrementParameters), null);
            });

            string statusMessage = "Sample completed";
            WeldMonitorState.StatusMessage = statusMessage;
        }

        public void EndOfSample(Samplev1 sample1)
        {
            analysisHelper.WeldMonitorState = this.WeldMonitorState;
            analysisHelper.FileName = this.WeldMonitorState.CurrentOperations.Id;
            // Stores the result of sample1.Copy() rather than sample1 itself.
            analysisHelper.Sample = sample1.Copy();
            if (analysisHelper.Gcvm == null)
            {
                analysisHelper.Gcvm = Gcvm;
            }
            analysisHelper.UiContext = UiContext;

            Dictionary<string, string> operationParameters = OperationParameterRepository.GetCurrentOperationParameters();
            Dictionary<string, string> autoincrementParameters = AutoIncrementValueRepository.GetValues();

            Task t1 = Task.Factory.StartNew(() =>
            {
                UiContext.Post(x => analysisHelper.ExecuteAnalysis(operationParameters, autoincrementParameters), null);
            });

            string statusMessage = "Sample completed";
            WeldMonitorState.StatusMessage = statusMessage;
        }

        public void DataAcquisitionStopped(object sender, EventArgs e)
        {
            // Re-enables settings and clears the recording flag, duration and messages so the UI
            // shows an idle state.
            WeldMonitorState.SettingsMenuIsEnabled = true;

            WeldMonitorState.IsRecordingInProgress = false;
            WeldMonitorState.RecordDurationInSeconds = 0;
            WeldMonitorState.ProgressBarMessage = "";
            WeldMonitorState.StatusMessage = "";
        }

        public void DataAcquisitionError(object sender, EventArgs e)
        {
            Exception ex = (e as DataAcquisitionEventArgs).DataAcquisitionException;
            // MessageBox.Show blocks the raising thread until the user dismisses the box.
            MessageBox.Show("Data acquisition error.  Restart data acquisition.", "WeldMonitor");
        }
    }
}
