/*
 * Holds the acquisition settings that Controller turns into a probe definition: data rate in kHz,
 * duration, the channel ids sent as probe names, and trigger type.
 */
using System.Collections.Generic;
using WeldMonitorCommonClasses.Model;

namespace DataAcquisitionLayer.Model
{
    public class DataAcquisitionParameters
    {
        public double DataRate { get; set; }
        public double Duration { get; set; }
        public List<string> ChannelIds { get; set; } = new List<string>();
        public string TriggerType { get; set; } = "";
    }
}
