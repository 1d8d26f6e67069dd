/*
 * Carries a data acquisition result to event handlers: the received sample or multi-sample, the
 * number of bytes received, and any exception raised.
 */
using System;

namespace WeldMonitorDataAcquisition.Model
{
    public class DataAcquisitionEventArgs:EventArgs
    {
        public WeldMonitorCommonClasses.Model.Samplev1 Sample { get; set; }

        public uint NumberOfBytesReceived { get; set; }

        public WeldMonitorCommonClasses.Model.Samplev1 MultiSample { get; set; }

        public Exception DataAcquisitionException { get; set; }

        public DataAcquisitionEventArgs()
        {
        }
    }
}
