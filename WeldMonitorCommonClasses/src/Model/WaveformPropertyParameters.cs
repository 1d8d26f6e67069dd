/*
 * Plain data holders for a DAQ recording's duration, creation time, sample rate and progress, and
 * for a callback result bundling status, channel count and those parameters.
 */
using System;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// The parameters of a DAQ recording.
    /// </summary>
    public class DAQRecordParameters
    {
        public double DurationInSeconds;
        public DateTime CreationTime;
        public int SampleRateInHz;
        public int SamplesCollectedSoFar;
    }

    public class DAQCallbackResult
    {
        public DAQSTATUSCODES Status;
        public int NChannels;
        public DAQRecordParameters ParametersUsedForRecording;
    }
}
