using System;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// A channel as named in the database and the selectors: its Guid and Id (the source name).
    /// Analog (Channelv1) and digital (DigitalChannel) channels both derive from it.
    /// </summary>
    public class Channelv2
    {
        public Guid DbGuid { get; set; }
        public string Id { get; set; } = "";
        public string Description { get; set; } = "";
    }
}
