using WeldMonitorCommonClasses.Model;
using System;
using SciChart.Charting.Model.DataSeries;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;


namespace WeldMonitorAnalysis.Model
{
    /// <summary>
    /// Keeps one ReferenceLimit per channel, found by channel name; upper and lower bands are
    /// rebuilt from the filtered signal and shown on that channel's filtered chart.
    /// </summary>
    public class ReferenceLimitsCreator
    {
        /// <summary>
        /// a collection of all the reference limits
        /// </summary>
        public List<ReferenceLimit> RefLimits = new List<ReferenceLimit>();
        /// <summary>
        /// the upper process reference limit
        /// </summary>
        XyDataSeries<float, float> UpperProcessLimit;
        /// <summary>
        /// the lower process limit
        /// </summary>
        XyDataSeries<float, float> LowerProcessLimit;
        
        /// <summary>
        /// list of data channels
        /// </summary>
        public List<DataChannel> DataChannels { get; set; }

        public string SelectedChannel { get; set; }

        /// <summary>
        /// sets a flag indicating that the upper process tolerance checkbox has been selected
        /// </summary>
        /// <param name="selected">true if the checkbox has been selected, false otherwise</param>
        /// <param name="segmentSize">the size of a segment used to find a global maximum</param>
        /// <param name="offset">the value to displace the upper process limit</param>
        public void UpperLimitSelectedChanged(bool selected, int segmentSize, double offset)
        {
            Calculations calc = new Calculations();
            // If no channel matches SelectedChannel, or it has no ReferenceLimit, nothing is
            // recorded and the chart is left untouched.
            DataChannel dc = DataChannels.Find(x => x.ChannelName == SelectedChannel);
            if (dc != null)
            {
                ReferenceLimit refLimit = RefLimits.Find(x => x.ChannelName == dc.ChannelName);
                if (refLimit != null)
                {
                    // The settings are stored even when unselecting, so the last segment size and
                    // offset stay on the limit.
                    refLimit.HasBeenEdited = true;
                    refLimit.UpperLimitSelected = selected;
                    refLimit.UpperLimitSegmentSize = segmentSize;
                    refLimit.UpperLimitOffset = offset;
                    UpperProcessLimit = refLimit.UpperProcessLimit;
                    if (refLimit.UpperLimitSelected == true)
                    {
                        // The old band is removed by series name before a new one is added, so
                        // toggling on again does not leave two upper bands on the chart.
                        if (UpperProcessLimit != null && dc.filteredxyDataSeries.Count > 0)
                        {
                            dc.filteredDataPlotContainer.RemoveSeries("Upper Process Limit");
                        }

                        UpperProcessLimit = calc.FindMaxValuesSlidev3(dc.filteredxyDataSeries, refLimit.UpperLimitSegmentSize);
                        // Only a positive offset is applied; zero or a negative value leaves the
                        // band on the sliding maxima.
                        if (refLimit.UpperLimitOffset > 0)
                        {
                            calc.UseOffset(ref UpperProcessLimit, refLimit.UpperLimitOffset);
                        }

                        refLimit.UpperProcessLimit = UpperProcessLimit;
                        // This name must match the one passed to RemoveSeries, or later removals
                        // will not find the band.
                        refLimit.UpperProcessLimit.SeriesName = "Upper Process Limit";
                        // Records the filter value the band was derived from, since the band
                        // follows the filtered series at that setting.
                        refLimit.Filter = Convert.ToSingle(dc.channelfsvm.FilterValue);
                        dc.filteredDataPlotContainer.AddSeriesNoResampling(refLimit.UpperProcessLimit, refLimit.Color);
                    }
                    else //remove the series if it exists and set the reference limit to null
                    {
                        if (refLimit.UpperProcessLimit != null)
                        {
                            dc.filteredDataPlotContainer.RemoveSeries("Upper Process Limit");
                            refLimit.UpperProcessLimit = null;
                        }
                    }
                    // The field is only scratch space for the ref call; clearing it keeps it from
                    // holding a series between calls.
                    UpperProcessLimit = null;
                }
            }
        }

        /// <summary>
        /// sets a flag indicating that the lower process tolerance checkbox has been selected
        /// </summary>
        /// <param name="selected">true if the checkbox has been selected, false otherwise</param>
        /// <param name="segmentSize">the size of a segment used to find a global minimum</param>
        /// <param name="offset">the value to displace the lower process limit</param>
        public void LowerLimitSelectedChanged(bool selected, int segmentSize, double offset)
        {
            Calculations calc = new Calculations();
            DataChannel dc = DataChannels.Find(x => x.ChannelName == SelectedChannel);
            if (dc != null)
            {
                ReferenceLimit refLimit = RefLimits.Find(x => x.ChannelName == dc.ChannelName);
                if (refLimit != null)
                {
                    refLimit.HasBeenEdited = true;
                    refLimit.LowerLimitSelected = selected;
                    refLimit.LowerLimitSegmentSize = segmentSize;
                    refLimit.LowerLimitOffset = offset;
                    LowerProcessLimit = refLimit.LowerProcessLimit;
                    if (refLimit.LowerLimitSelected == true)
                    {
                        // Mirrors the upper path: clears the previous lower band by name before
                        // rebuilding it.
                        if (LowerProcessLimit != null && dc.filteredxyDataSeries.Count > 0)
                        {
                            dc.filteredDataPlotContainer.RemoveSeries("Lower Process Limit");
                        }
                        
                        LowerProcessLimit = calc.FindMinValuesSlidev3(dc.filteredxyDataSeries, refLimit.LowerLimitSegmentSize);
                        // As for the upper band, only a positive offset is passed on; zero or less
                        // leaves the sliding minima unchanged.
                        if (refLimit.LowerLimitOffset > 0)
                        {
                            calc.UseOffsetLower(ref LowerProcessLimit, refLimit.LowerLimitOffset);
                        }
                        refLimit.LowerProcessLimit = LowerProcessLimit;
                        // Must match the name used in RemoveSeries so the band can be found again.
                        refLimit.LowerProcessLimit.SeriesName = "Lower Process Limit";
                        refLimit.Filter = Convert.ToSingle(dc.channelfsvm.FilterValue);
                        dc.filteredDataPlotContainer.AddSeriesNoResampling(refLimit.LowerProcessLimit, refLimit.Color);
                    }
                    else
                    {
                        // Removal and nulling happen only if a band exists, so unselecting twice
                        // is harmless.
                        if (refLimit.LowerProcessLimit != null)
                        {
                            dc.filteredDataPlotContainer.RemoveSeries("Lower Process Limit");
                            refLimit.LowerProcessLimit = null;
                        }
                    }
                    LowerProcessLimit = null;
                }
            }
        }
    }   // end of class
}
