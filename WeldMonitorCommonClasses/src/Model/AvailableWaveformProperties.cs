/*
 * Carries one waveform's id, optional creation time, channel name and user-defined property
 * values, and has no behaviour of its own.
 */
using System;
using System.Collections.Generic;

namespace WeldMonitorCommonClasses.Model
{
    public class AvailableWaveformProperties
    {
        public string Id { get; set; }
        public DateTime? CreatedWhen { get; set; }
        public string ChannelName { get; set; }
        public List<WaveformPropertyValue> UserDefinedProperties { get; set; }
    }
}
