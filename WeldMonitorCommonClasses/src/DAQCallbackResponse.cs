/*
 * Carries the settings for a data acquisition recording and the result object that reports a
 * status for it. A parameters object is built from connection strings, duration, sample rate and
 * channel list, and its data type and analog channel count later feed the result's sample width.
 * Each result constructor turns its status into a message, and the two status-code constructors
 * derive Failed from a fixed set of error codes. Only the status-only constructor also sets
 * Processing.
 */
using System.Collections.Generic;
using WeldMonitorCommonClasses.Model;

namespace WeldMonitorCommonClasses
{
    public class DAQRecordParameters
    {
        public List<double> Scale = new List<double>();
        public List<double> Offset = new List<double>();
        public List<string> Units = new List<string>();

        public string ConnectionString;
        public string ConnectionString2;
        public uint AnalogDataType;
        public double DurationInSeconds;
        public System.DateTime CreationTime;
        public int SampleRateInHz;
        public int SamplesCollectedSoFar;
        public string Comment;
        public System.Collections.Generic.List<string> ListOfChannelsToRecord;
        public int SamplingPeriodNs;
        public bool IsSingleShot;
        public int NChannels;
        public int NumAnalogChan;

        public DAQRecordParameters(string connectionString, string connectionString2, double durationInSeconds,
            int sampleRateInHz, System.Collections.Generic.List<string> listOfChannelsToRecord, int samplesCollectedSoFar, bool isSingleShot)
        {
            this.ConnectionString = connectionString;
            this.ConnectionString2 = connectionString2;
            this.SampleRateInHz = sampleRateInHz;
            this.DurationInSeconds = durationInSeconds;
            this.ListOfChannelsToRecord = listOfChannelsToRecord;
            this.SamplesCollectedSoFar = samplesCollectedSoFar;
            // The period is 1000000 divided by the rate, rounded to nearest by adding 0.5 before
            // the int cast truncates; 3000 Hz gives 333.33 + 0.5 → 333, and 400 Hz gives exactly
            // 2500.
            var dTmp = 1000000.0 / SampleRateInHz;
            this.SamplingPeriodNs = (int)(dTmp + 0.5); // cast to int
            this.CreationTime = System.DateTime.Now;
            this.IsSingleShot = isSingleShot;
        }

        /// <summary>
        /// Empty defaults: no connection, zero rate and period, an empty channel list, single-shot
        /// on.
        /// </summary>
        public DAQRecordParameters()
        {
            this.ConnectionString = "";
            this.ConnectionString2 = "";
            this.SampleRateInHz = 0;
            this.DurationInSeconds = 0.0; 
            this.ListOfChannelsToRecord = new System.Collections.Generic.List<string>();
            this.SamplesCollectedSoFar = 0;
            this.SamplingPeriodNs = 0;
            this.CreationTime = System.DateTime.Now;
            this.IsSingleShot = true;
        }
    }

    public class DAQCallbackResult
    {
        public bool IsConnectionTestOnly;
        public DAQSTATUSCODES Status;
        public string PathnameToRawResultsTempFile;
        public int NChannels;
        public int SampleWidthInBytes;
        public string StatusMessage;
        public DAQRecordParameters ParametersUsedForRecording;

        public DAQCallbackResult(DAQSTATUSCODES status, bool isConnectionTestOnly)
        {
            Status = status;
            IsConnectionTestOnly = isConnectionTestOnly;
            NChannels = 0;
            PathnameToRawResultsTempFile = "";

            // Only waiting-for-data counts as processing; every other status leaves Processing
            // false.
            Processing = (Status == DAQSTATUSCODES.WAITING_FOR_DATA);
            Failed = StatusIsFail(Status);

            // The message is the enum constant's name, or null if the value matches no defined
            // constant.
            StatusMessage = System.Enum.GetName(typeof(DAQSTATUSCODES), status);
        }

        public DAQCallbackResult(DAQSTATUSCODES status, bool isConnectionTestOnly, string pathnameToRawResultsTempFile, DAQRecordParameters parametersUsedForRecording)
        {
            Status = status;
            IsConnectionTestOnly = isConnectionTestOnly;
            // The channel count comes from the parameters' analog channel count, so
            // parametersUsedForRecording must be non-null or this throws.
            NChannels = parametersUsedForRecording.NumAnalogChan;
            PathnameToRawResultsTempFile = pathnameToRawResultsTempFile;
            this.ParametersUsedForRecording = parametersUsedForRecording;

            Failed = StatusIsFail(Status);

            StatusMessage = System.Enum.GetName(typeof(DAQSTATUSCODES), status);

            // Width of one multi-channel sample is the channels times the byte size of the analog
            // type code, so 4 channels of a 2-byte type give 8 bytes.
            SampleWidthInBytes = NChannels * SampleDataType.SizeOfTypeInBytes(parametersUsedForRecording.AnalogDataType);
        }

        /// <summary>
        /// In a message-only result, Failed, Processing and the channel count keep their defaults
        /// of false and zero, and the path stays null.
        /// </summary>
        public DAQCallbackResult(string statusMessage)
        {
            Status = DAQSTATUSCODES.INFORMATIVE_MESSAGE_ONLY;
            StatusMessage = statusMessage;
        }

        public bool Processing { get; set; }

        public bool Failed { get; set; }

        public bool NotActive { get; set; }

        public bool Success => Status == DAQSTATUSCODES.SUCCESS;

        /// <summary>
        /// True for these six error codes only; every other status, including success and
        /// informative messages, is not a failure.
        /// </summary>
        private static bool StatusIsFail(DAQSTATUSCODES status)
        {
            switch (status)
            {
                case DAQSTATUSCODES.ERROR_CONNECTING_OR_OPENING_DEVICE:
                case DAQSTATUSCODES.ERROR_DESTINATION_DIRECTORY_NOT_FOUND:
                case DAQSTATUSCODES.ERROR_NO_CHANNELS_SELECTED:
                case DAQSTATUSCODES.ERROR_READING_TEMP_FILE:
                case DAQSTATUSCODES.ERROR_RECORDING:
                case DAQSTATUSCODES.ERROR_TIMED_OUT_WAITING_FOR_DATA:
                    {
                        return true;
                    }
            }

            return false;
        }
    }
}
