/*
 * Carries event data from the parser: HeaderReceived sets Sample, and DataReceived sets
 * NumberOfBytesReceived as the running total for the current sample.
 */
using System;
using WeldMonitorCommonClasses.Model;

namespace DataAcquisitionLayer.Model
{
    public class DataAcquisitionEventArgs : EventArgs
    {
        public Samplev1 Sample { get; set; }
        public uint NumberOfBytesReceived { get; set; }
        public Samplev1 MultiSample { get; set; }
        public Exception DataAcquisitionException { get; set; }
    }
}
