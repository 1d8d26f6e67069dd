/*
 * Handles the callbacks of a weld data acquisition run. It stamps each incoming sample with the
 * current device, item, weldment and serial number, converts channel data to floats on background
 * tasks as bytes arrive, and reports progress. At the end of a sample it checks the sample against
 * reference limits, drives the signal output, then graphs and saves the sample. All callbacks
 * share the single sample field, so the header callback must run before the data and end
 * callbacks. When ReferenceLimits is null, limit checking and signalling are skipped.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.Model.DataAccess;

namespace WeldMonitorDataAcquisition.Model
{
    public class BusinessLogicOld
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Conversion tasks queued by DataReceived for the current sample; EndOfSample waits on
        /// them and then replaces the list.
        /// </summary>
        List<Task> taskList = new List<Task>();
        private Samplev1 sample;

        public ReferenceLimits ReferenceLimits { get; set; }
        public ReferenceLimitsChecker ReferenceLimitsChecker { get; set; }
        public WeldMonitorState WeldMonitorState { get; set; }
        public SynchronizationContext UiContext { get; set; }
        
        public BusinessLogicOld()
        {
        }


        /// <summary>
        /// Turns the signal output off at the start of a sample, so an out-of-tolerance signal from
        /// the previous sample is cleared.
        /// </summary>
        public void SampleDataAcquisitionStarted()
        {
            if (this.WeldMonitorState.weldMonitorHardwareInterface.WeldMonitorSignalInterface != null)
            {
                this.WeldMonitorState.weldMonitorHardwareInterface.WeldMonitorSignalInterface.SignalOff();
            }
            string message;
            message = "Receiving data ...";
            this.WeldMonitorState.StatusMessage = message;
        }

        public void SampleHeaderReceived(Samplev1 smp)
        {
            sample = smp;
            // Copies the current selections into the sample at header time, so the saved record
            // matches them even if the state changes later.
            sample.ReferenceLimits = this.WeldMonitorState.CurrentReferenceLimits;
            sample.Device = this.WeldMonitorState.CurrentDevice;
            sample.Item = this.WeldMonitorState.CurrentItem;
            sample.SerialNumber = this.WeldMonitorState.SerialNumber;
            sample.Weldment = this.WeldMonitorState.CurrentWeldment;
        }

        public void AllChannelHeadersReceived()
        {
            if (ReferenceLimits != null)
            {
                // A new checker is built for each sample and initialised from it before
                // DataReceived queues any conversions that use it.
                this.ReferenceLimitsChecker = new ReferenceLimitsChecker();
                this.ReferenceLimitsChecker.ReferenceLimits = this.ReferenceLimits;
                this.ReferenceLimitsChecker.InitFloatData(sample);
            }
        }

        public void DataReceived(UInt32 numberOfBytesReceived)
        {
            if (ReferenceLimits != null)
            {
                // The lambda reads this.sample and its DataPointNumber when the task runs, not
                // when it is queued.
                Task task = Task.Factory.StartNew(() =>
                {
                    ReferenceLimitsChecker.ConvertChannelDataToFloat(sample, this.sample.DataPointNumber);
                });

                taskList.Add(task);
            }

            // Elapsed time is the received share of the total data size scaled by the weld
            // duration; for example, 5000 of 20000 bytes with an 8 s duration gives 2 s.
            double time = Convert.ToSingle(numberOfBytesReceived) / Convert.ToSingle(sample.DataSizeBytes) * sample.WeldDuration;

            // Progress is only reported when the duration is positive.
            if (sample.WeldDuration > 0)
            {
                var elapsedTimeRoundedTwoDecimals = Math.Round(time, 2);
                var weldDurationRoundedTwoDecimals = Math.Round(Convert.ToDouble(sample.WeldDuration), 2);

                this.WeldMonitorState.ElapsedRecordingTimeInSeconds = elapsedTimeRoundedTwoDecimals;
                this.WeldMonitorState.RecordDurationInSeconds = weldDurationRoundedTwoDecimals;
                this.WeldMonitorState.ProgressBarMessage = elapsedTimeRoundedTwoDecimals.ToString() + " of " + weldDurationRoundedTwoDecimals.ToString() + " seconds";
            }
        }

        public void EndOfSample()
        {
            if (ReferenceLimits != null)
            {
                // The status calculation needs every chunk converted, so each unfinished task is
                // waited on first.
                foreach (Task t in taskList)
                {
                    if (!t.IsCompleted)
                    {
                        t.Wait();
                    }
                }

                // Starts a fresh list, so the next sample does not wait on these tasks.
                taskList = new List<Task>();

                this.ReferenceLimitsChecker.CalculateReferenceLimitStatus(sample);

                if (ReferenceLimitsChecker.IsWithinTolerance == true)
                {
                    this.WeldMonitorState.weldMonitorHardwareInterface.WeldMonitorSignalInterface?.SignalOff();
                }
                else
                {
                    this.WeldMonitorState.weldMonitorHardwareInterface.WeldMonitorSignalInterface?.SignalOn();
                }
            }

            // Graphing is posted to the UI context and saving runs on further tasks, so
            // EndOfSample returns without waiting for either.
            Task.Factory.StartNew(() =>
            {
                UiContext.Post(x =>
                {
                    this.WeldMonitorState.dataCollectionDisplayProcessor.GraphData(this.sample);
                },
                null);
                SaveChannelDataAsync(sample);
            });

            // This is set before the save finishes; SaveChannelData later appends to it.
            string message = "Sample completed";
            this.WeldMonitorState.StatusMessage = message;
        }

        public void DataAcquisitionStopped()
        {
            // Resets recording and progress state so settings can be used again.
            this.WeldMonitorState.SettingsMenuIsEnabled = true;
            this.WeldMonitorState.IsRecordingInProgress = false;
            this.WeldMonitorState.RecordDurationInSeconds = 0;
            this.WeldMonitorState.ProgressBarMessage = "";
            this.WeldMonitorState.StatusMessage = "";
        }

        public void DataAcquisitionError(Exception ex1)
        {
            MessageBox.Show("Data acquisition error.  Restart data acquisition.", "WeldMonitor");
        }

        public void SaveChannelDataAsync(Samplev1 sample)
        {
            // A failed save is only logged by the OnlyOnFaulted continuation; no exception reaches
            // the caller.
            Task.Run(() => SaveChannelData(sample)).ContinueWith(t => logger.Error("Saving sample data failed: " + t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        public void SaveChannelData(Samplev1 sample)
        {
            DataAccessor da = new DataAccessor();
            da.SaveSampleFromDataAcquisition(sample, this.WeldMonitorState.DataSetName);
            // Appends to whatever status message is current when the save completes.
            this.WeldMonitorState.StatusMessage += ", Data Saved";
        }
    }
}
