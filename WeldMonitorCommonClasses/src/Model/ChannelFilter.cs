/*
 * Pairs a float filter value with a channel Guid and its own DbGuid.
 */
using System;

namespace WeldMonitorCommonClasses.Model
{
    public class ChannelFilter
    {
        #region Attributes

        public Guid DbGuid { get; set; }
        public float FilterValue { get; set; }
        public Guid ChannelGuid { get; set; }

        #endregion Attributes
    }
}
