/*
 * Plain data holder pairing a database Guid with a string Id.
 */
using System;

namespace WeldMonitorCommonClasses.Model
{
    public class ProbeChannel
    {
        public Guid DbGuid { get; set; }
        public string Id { get; set; }

        public ProbeChannel() { }
    }
}
