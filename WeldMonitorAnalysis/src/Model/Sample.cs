using System.Xml.Serialization;
using System.Collections.Generic;
using WeldMonitorCommonClasses.Model;

/// <summary>
/// Class definition for a sample.
/// </summary>
namespace WeldMonitorAnalysis.Model
{
    /// <summary>
    /// Identifies a sample by database file, sample ID and an ordered list of channel names.
    /// </summary>
    public class Sample
    {
        public string DBFileName { get; set; }
        public string SampleID { get; set; }
        public List<string> Channels { get; set; }

        public Sample()
        {
            Channels = new List<string>();
        }


        /// <summary>
        /// create a deep copy of a sample
        /// </summary>
        /// <returns>a copy of the original sample</returns>
        public Sample Copy()
        {
            // The channel list is new, so adding to or removing from the copy's list leaves the
            // original unchanged; the strings themselves are shared.
            Sample ret = new Sample();
            ret.DBFileName = this.DBFileName;
            ret.SampleID = this.SampleID;
            foreach (string chan in this.Channels)
            {
                ret.Channels.Add(chan);
            }
            return ret;
        }

        /// <summary>
        /// Determines whether the specified sample is equal to the current sample.
        /// </summary>
        /// <param name="smp">the sample against which to comapre</param>
        /// <returns>true if the two objects are equal, false otherwise</returns>
        public bool Equals(Sample smp)
        {
            // A null argument throws here rather than returning false.
            if (smp.DBFileName != this.DBFileName)
            {
                return false;
            }
            if (smp.SampleID != this.SampleID)
            {
                return false;
            }
            if (smp.Channels.Count != this.Channels.Count)
            {
                return false;
            }
            // Channel order matters: the same names in a different order compare unequal.
            for(int i = 0; i < this.Channels.Count; i++)
            {
                if (smp.Channels[i] != this.Channels[i])
                {
                    return false;
                }
            }
            return true;
        }

    }   // end of class
}
