/*
 * Carries one channel's upper and lower limit settings as plain values, with both segment sizes
 * starting at 1, and Copy returns a member-by-member duplicate.
 */
using System;

namespace WeldMonitorCommonClasses.Model
{
    public class ReferenceLimitParameters
    {
        public Guid DbGuid { get; set; }
        public Channelv2 Channel { get; set; }
        public string ChannelName { get; set; }
        public bool UpperLimitSelected { get; set; }
        public int UpperLimitSegmentSize { get; set; } = 1;
        /// <summary>
        /// Offsets and fractions are float here but double in ReferenceLimit, so moving values
        /// between the two types converts between float and double.
        /// </summary>
        public float UpperLimitOffset { get; set; }
        public float UpperLimitFraction { get; set; }
        public bool LowerLimitSelected { get; set; }
        public int LowerLimitSegmentSize { get; set; } = 1;
        public float LowerLimitOffset { get; set; }
        public float LowerLimitFraction { get; set; }

        /// <summary>
        /// Value members are duplicated, but Channel is the same object, so changes made through
        /// the copy's Channel also appear on the original.
        /// </summary>
        public ReferenceLimitParameters Copy()
        {
            ReferenceLimitParameters copy = new ReferenceLimitParameters();
            copy.DbGuid = DbGuid;
            copy.Channel = Channel;
            copy.ChannelName = ChannelName;
            copy.UpperLimitSelected = UpperLimitSelected;
            copy.UpperLimitSegmentSize = UpperLimitSegmentSize;
            copy.UpperLimitOffset = UpperLimitOffset;
            copy.UpperLimitFraction = UpperLimitFraction;
            copy.LowerLimitSelected = LowerLimitSelected;
            copy.LowerLimitSegmentSize = LowerLimitSegmentSize;
            copy.LowerLimitOffset = LowerLimitOffset;
            copy.LowerLimitFraction = LowerLimitFraction;

            return copy;
        }
    }

}
