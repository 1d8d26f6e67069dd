/*
 * Checks a sample's analog and digital channel readings against piecewise reference limits. Each
 * limit is a list of segment end times (XValues) paired with limit values (YValues). Analog
 * readings are first copied as scaled floats into per-channel buffers, then filtered with each
 * channel's own filter setting, then walked point by point while a segment index moves forward
 * with elapsed time. Digital channels are unpacked bit by bit from the first digital data block
 * into 0/1 arrays and checked the same way. CalculateReferenceLimitStatus stops at the first
 * excursion and stores a pass/fail result on the sample, while CreateLimitCheckResults rebuilds
 * all state and returns per-reading flags. Both share the channel index list, float buffers, mode
 * flag and excursion flag, so overlapping calls on one instance would interfere.
 */
using OperationsCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SciChart.Data.Model;

namespace WeldMonitorCommonClasses.Model
{
    public class ReferenceLimitsChecker
    {
        /// <summary>
        /// Must be set before InitFloatData or CalculateReferenceLimitStatus, which read RefList
        /// without a null check; CreateLimitCheckResults instead returns an all-false array when
        /// this or its RefList is null.
        /// </summary>
        public ReferenceLimits ReferenceLimits { get; set; }

        /// <summary>
        /// Converted readings, one array per entry of referenceChannelIndexes and at the same
        /// position, so FloatData[i] belongs to sample.ChannelData[referenceChannelIndexes[i]].
        /// </summary>
        List<float[]> FloatData = new List<float[]>();
        /// <summary>
        /// Positions in sample.ChannelData of the channels that have a reference limit, in RefList
        /// order; limits whose channel is absent from the sample get no entry.
        /// </summary>
        public List<int> referenceChannelIndexes = new List<int>();
        /// <summary>
        /// True makes the limit checks stop at the first excursion and set bOutOfTolerance; false
        /// makes them mark every failing reading in the result arrays instead.
        /// </summary>
        private bool findOutOfLimitsOnly;
        /// <summary>
        /// Index of the first reading not yet converted into FloatData; ConvertChannelDataToFloat
        /// starts here and moves it forward.
        /// </summary>
        private int ChannelDataIndex;

        /// <summary>
        /// Prepares buffers for incremental conversion; call it once per sample before the first
        /// ConvertChannelDataToFloat.
        /// </summary>
        public void InitFloatData(Samplev1 sample)
        {
            FloatData = new List<float[]>();
            referenceChannelIndexes = new List<int>();

            // Example: RefList names A, B, C and the sample holds only A and C at positions 4 and
            // 7, giving indexes [4, 7] and two buffers.
            for (int iRefList = 0; iRefList < ReferenceLimits.RefList.Count; iRefList++)
            {
                string channelID = ReferenceLimits.RefList[iRefList].ChannelName;
                var chData = sample.ChannelData.Find(x => x.Channel.Id == channelID);
                if (chData != null)
                {
                    referenceChannelIndexes.Add(sample.ChannelData.IndexOf(chData));
                    // Each buffer is sized to the channel's full data length so later calls can
                    // fill it in pieces.
                    float[] tempArray = new float[chData.Data.Length];
                    FloatData.Add(tempArray);
                }
            }
            // Restarting at zero means the next conversion begins with the first reading.
            ChannelDataIndex = 0;
        }

        //This function should be called each time the channel data is updated
        public void ConvertChannelDataToFloat(Samplev1 sample, int lastDataPoint)
        {
            // Converts readings from ChannelDataIndex up to but not including lastDataPoint; for
            // example, a call with 100 fills 0..99 and a following call with 250 fills 100..249.
            int lastIndex = lastDataPoint;
            int firstIndex = ChannelDataIndex;
            // Channels run in parallel and each one fills only its own buffer, so the writes never
            // share an array.
            Parallel.For(0, referenceChannelIndexes.Count, i1 =>
            {
                int channelIndex = referenceChannelIndexes[i1];
                // Empty channels and the "weldment.number" channel are left unconverted; their
                // buffers keep whatever they already held.
                if ((sample.ChannelData[channelIndex].Empty == false)
                    && (sample.ChannelData[channelIndex].Channel.Id != "weldment.number"))
                {
                    Parallel.For(firstIndex, lastIndex, i2 =>
                    {
                        FloatData[i1][i2] = sample.ChannelData[channelIndex].GetScaledValue(i2);
                    });
                }
            });
            // Recording the end point keeps the next call from converting the same readings again.
            ChannelDataIndex = lastIndex;
        }

        /// <summary>
        /// Set only by checks running in find-only mode; CalculateReferenceLimitStatus clears it
        /// before checking.
        /// </summary>
        bool bOutOfTolerance = false;
        public bool IsWithinTolerance => !bOutOfTolerance;
        /// <summary>
        /// One flag array per reference channel, at the same position as referenceChannelIndexes;
        /// filled only by CreateLimitCheckResults.
        /// </summary>
        public List<bool[]> ChannelOutOfTolerance { get; set; } = new List<bool[]>();
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Gives a pass/fail verdict for the sample from the FloatData already converted, stopping
        /// at the first excursion; it relies on InitFloatData and ConvertChannelDataToFloat having
        /// run.
        /// </summary>
        public void CalculateReferenceLimitStatus(Samplev1 sample)
        {
            bOutOfTolerance = false;
            findOutOfLimitsOnly = true;
            // A null result array is passed because in find-only mode LimitsCheck returns on the
            // first excursion before it would write any flag.
            CheckLimits(sample, null);

            if (sample.DigitalChannelData.Count > 0)
            {
                // Bit i of each digital word belongs to digital channel i, so the mask moves one
                // bit per channel even when the channel is empty; for example i = 3 gives 0x0008.
                ushort channelMask = 0x0000;
                ushort channelBit = 0x0001;
                var digChannelData = sample.DigitalChannelData[0];
                for (int i = 0; i < sample.DigitalChannelData[0].Channels.Count; i++)
                {
                    channelMask = channelBit;
                    channelBit <<= 1;
                    if (!sample.DigitalChannelData[0].Channels[i].Empty)
                    {
                        var sampleRateInHz = sample.DigitalChannelData[0].SampleRateInHz;
                        float[] filteredData = new float[digChannelData.Data.Length];
                        float tempFilteredVal = 0;
                        // Each word becomes 1.0 when the channel's bit is set and 0.0 otherwise,
                        // so the limits are compared against a 0/1 signal.
                        for (int j = 0; j < digChannelData.Data.Length; j++)
                        {
                            if ((digChannelData.Data[j] & channelMask) > 0)
                            {
                                tempFilteredVal = 1.0f;
                            }
                            else
                            {
                                tempFilteredVal = 0f;
                            }

                            filteredData[j] = tempFilteredVal;
                        }
                        LimitsCheckDigital(sample, i, filteredData, null);
                        // Once any digital channel fails, the rest are skipped because the verdict
                        // cannot change.
                        if (bOutOfTolerance)
                        {
                            break;
                        }
                    }
                }
            }

            // The result is written last, which overrides the WithinLimits value that
            // LimitsCheckDigital may have stored on the sample.
            if (bOutOfTolerance)
            {
                sample.ReferenceLimitsCheckResult = ReferenceLimitsCheckResult.NotWithinLimits;
            }
            else
            {
                sample.ReferenceLimitsCheckResult = ReferenceLimitsCheckResult.WithinLimits;
            }

        }
        /// <summary>
        /// Parallel variant of the check that, for each point, takes the first upper-limit segment
        /// whose end time is later than the point's time and uses that segment's index for both the
        /// upper and the lower value.
        /// </summary>
        private void FastLimitsCheck(Samplev1 sample, int channelIndex, float[] filteredData)
        {
            ReferenceLimit refLim = ReferenceLimits.RefList.Find(x => x.ChannelName == sample.ChannelData[channelIndex].Channel.Id);
            if (refLim == null)
            {
                return;
            }
            // Limits are checked only when both upper and lower limits are selected.
            if (!refLim.UpperLimitSelected || !refLim.LowerLimitSelected)
            {
                return;
            }
            // The time of point i2 is i2 divided by the sample rate, e.g. point 250 at 1000 Hz is
            // 0.25 s.
            var timeIncrement = 1.0 / sample.ChannelData[channelIndex].SampleRateInHz;
            sample.ReferenceLimitsCheckResult = ReferenceLimitsCheckResult.WithinLimits;
            int limitIdx = 0;
            var upperLimit = refLim.UpperProcessLimit.YValues[limitIdx];
            var lowerLimit = refLim.LowerProcessLimit.YValues[limitIdx];
            var lastUpperLimitTime = refLim.UpperProcessLimit.XValues[limitIdx];
            Parallel.For(0, filteredData.Length, (i2, loopstate) =>
            {
                var currentTime = i2 * timeIncrement;
                int k = 0;
                for (k=0; k< refLim.UpperProcessLimit.Count; k++)
                {
                    if (currentTime < refLim.UpperProcessLimit.XValues[k])
                        break;
                }
                upperLimit = refLim.UpperProcessLimit.YValues[k];
                lowerLimit = refLim.LowerProcessLimit.YValues[k];
                if (Convert.ToDouble(filteredData[i2]) > upperLimit)
                {
                    bOutOfTolerance = true;
                }
                if (Convert.ToDouble(filteredData[i2]) < lowerLimit)
                {
                    bOutOfTolerance = true;
                }
                // The flag is shared by all iterations, so one excursion stops the whole loop.
                if (bOutOfTolerance)
                {
                    loopstate.Stop();
                }
            });
        }
        /// <summary>
        /// Rebuilds channel indexes, buffers and per-channel flags from scratch, converts every
        /// reading, and returns one flag per reading that is true where any checked analog or
        /// digital channel is out of limits.
        /// </summary>
        public bool[] CreateLimitCheckResults(Samplev1 sample)
        {
            ChannelOutOfTolerance = new List<bool[]>();
            var outOfTolerance = new Boolean[sample.DataReadingsCount];
            if (ReferenceLimits == null)
            {
                return outOfTolerance;
            }
            if (ReferenceLimits.RefList == null)
            {
                return outOfTolerance;
            }
            
            // Each found channel gets a flag array sized to the reading count, at the same
            // position as its index, so the checks can address it by that position.
            referenceChannelIndexes = new List<int>();
            for (int i = 0; i < ReferenceLimits.RefList.Count; i++)
            {
                string channelID = ReferenceLimits.RefList[i].ChannelName;
                var chData = sample.ChannelData.Find(x => x.Channel.Id == channelID);
                if (chData != null)
                {
                    referenceChannelIndexes.Add(sample.ChannelData.IndexOf(chData));
                    bool[] tempCOT = new bool[sample.DataReadingsCount];
                    ChannelOutOfTolerance.Add(tempCOT);
                }
            }
            var channelValues = new double[(int)sample.AnalogChannelCount];

            FloatData = new List<float[]>();

            for (int i = 0; i < referenceChannelIndexes.Count; i++)
            {
                var channelIndex = referenceChannelIndexes[i];
                // Skipped channels get a zero-length buffer rather than none, so positions still
                // line up with referenceChannelIndexes.
                if ((sample.ChannelData[channelIndex].Empty == false)
                    && (sample.ChannelData[channelIndex].Channel.Id != "weldment.number"))
                {
                    FloatData.Add(new float[sample.ChannelData[channelIndex].Data.Length]);
                }
                else
                {
                    FloatData.Add(new float[0]);
                }
            }

            // Resetting the start index before converting up to DataReadingsCount converts the
            // whole sample in one pass.
            ChannelDataIndex = 0;
            ConvertChannelDataToFloat(sample, Convert.ToInt32(sample.DataReadingsCount));

            // Full mode makes the checks mark every failing reading instead of stopping at the
            // first.
            findOutOfLimitsOnly = false;
            CheckLimits(sample, outOfTolerance);
            // The null-conditional makes a null DigitalChannelData skip the digital checks here,
            // since a null count is not greater than zero.
            if (sample.DigitalChannelData?.Count > 0)
            {
                ushort channelMask = 0x0000;
                ushort channelBit = 0x0001;
                for (int i = 0; i < sample.DigitalChannelData[0].Channels.Count; i++)
                {
                    channelMask = channelBit;
                    channelBit <<= 1;
                    if (!sample.DigitalChannelData[0].Channels[i].Empty)
                    {
                        var digChannelData = sample.DigitalChannelData[0];
                        var sampleRateInHz = sample.DigitalChannelData[0].SampleRateInHz;
                        float[] filteredData = new float[digChannelData.Data.Length];
                        float tempFilteredVal = 0;
                        for (int j = 0; j < digChannelData.Data.Length; j++)
                        {
                            if ((digChannelData.Data[j] & channelMask) > 0)
                            {
                                tempFilteredVal = 1.0f;
                            }
                            else
                            {
                                tempFilteredVal = 0f;
                            }

                            filteredData[j] = tempFilteredVal;
                        }
                        LimitsCheckDigital(sample, i, filteredData, outOfTolerance);
                    }
                }
            }
            return outOfTolerance;
        }
        /// <summary>
        /// Filters each reference channel's converted readings into a new buffer and checks the
        /// result, running one channel per parallel iteration.
        /// </summary>
        private void CheckLimits(Samplev1 sample, bool[] outOfTolerance)
        {
            // Buffers mirror FloatData: reading-count length for checked channels and zero length
            // for skipped ones, keeping positions aligned.
            List<float[]> filteredData = new List<float[]>();
            for (int i = 0; i < referenceChannelIndexes.Count; i++)
            {
                var channelIndex = referenceChannelIndexes[i];
                if ((sample.ChannelData[channelIndex].Empty == false)
                    && (sample.ChannelData[channelIndex].Channel.Id != "weldment.number"))
                {
                    filteredData.Add(new float[sample.DataReadingsCount]);
                }
                else
                {
                    filteredData.Add(new float[0]);
                }
            }
            Parallel.For(0, referenceChannelIndexes.Count, i1 =>
            {
                int channelIndex = referenceChannelIndexes[i1];
                if ((sample.ChannelData[channelIndex].Empty == false) 
                    && (sample.ChannelData[channelIndex].Channel.Id != "weldment.number"))
                {
                    Filter f = new Filter();
                    // The channel's filter setting and sample rate come from its reference limit;
                    // the result goes into filteredData[i1], leaving FloatData unchanged.
                    f.FilterBiDir(FloatData[i1], filteredData[i1], (double)ReferenceLimits.RefList.Find(x => x.ChannelName == sample.ChannelData[channelIndex].Channel.Id).Filter, Convert.ToInt32(sample.ChannelData[channelIndex].SampleRateInHz));
                    LimitsCheck(sample, i1, filteredData[i1], channelIndex, outOfTolerance);
                }
            });

        }
        /// <summary>
        /// Walks the filtered readings in time order against piecewise limits, where segment k
        /// lasts until XValues[k] and uses YValues[k] as its limit.
        /// </summary>
        private void LimitsCheck(Samplev1 sample, int limitsIndex, float[] filteredData, int channelIndex, bool[] outOfTolerance)
        {
            ReferenceLimit refLim = ReferenceLimits.RefList.Find(x => x.ChannelName == sample.ChannelData[channelIndex].Channel.Id);
            if (refLim == null)
            {
                return;
            }
            // The per-point checks below are reached only when both limits are selected, so their
            // inner UpperLimitSelected and LowerLimitSelected tests are met.
            if (!refLim.UpperLimitSelected || !refLim.LowerLimitSelected)
            {
                return;
            }
            int segmentURExcursionIndex = 0;
            int segmentLRExcursionIndex = 0;
            double upperLimitValue = refLim.UpperProcessLimit.YValues[segmentURExcursionIndex];
            double lowerLimitValue = refLim.LowerProcessLimit.YValues[segmentLRExcursionIndex];
            double upperLimitTimeOfLastSegment = refLim.UpperProcessLimit.XValues[segmentURExcursionIndex];
            double lowerLimitTimeOfLastSegment = refLim.LowerProcessLimit.XValues[segmentLRExcursionIndex];
            for (int i2 = 0; i2 < filteredData.Length; i2++)
            {
                // Time is computed in single precision from the channel's own sample rate.
                float currentTime = Convert.ToSingle(i2) / Convert.ToSingle(sample.ChannelData[channelIndex].SampleRateInHz);
                if (refLim.UpperLimitSelected)
                {
                    // Example: upper XValues [0.5, 1.0] and YValues [10, 8] at 1000 Hz; point 500
                    // (0.5 s) stays in segment 0 with limit 10, point 501 moves to segment 1 with
                    // limit 8.
                    while (currentTime > upperLimitTimeOfLastSegment)
                    {
                        segmentURExcursionIndex += 1;
                        // Past the last end time, e.g. point 1001 in the example, the error is
                        // logged and the outer break below ends the check for this channel,
                        // leaving later readings unchecked.
                        if (segmentURExcursionIndex >= refLim.UpperProcessLimit.Count)
                        {
                            string sLog = "Current time into segment " + currentTime.ToString();
                            sLog += " is greater than the end time of the last segment in the upper reference limits.  ";
                            sLog += "Last segment time = " + upperLimitTimeOfLastSegment.ToString() + ", last segment number = " + (segmentURExcursionIndex - 1).ToString();
                            sLog += ", data index is " + i2.ToString();
                            logger.Error(sLog);
                            break;
                        }
                        upperLimitValue = refLim.UpperProcessLimit.YValues[segmentURExcursionIndex];
                        upperLimitTimeOfLastSegment = refLim.UpperProcessLimit.XValues[segmentURExcursionIndex];
                    }
                    // This break also skips the lower-limit check for the current point.
                    if (segmentURExcursionIndex >= refLim.UpperProcessLimit.Count)
                    {
                        break;
                    }
                    if (Convert.ToDouble(filteredData[i2]) > upperLimitValue)
                    {
                        if (findOutOfLimitsOnly)
                        {
                            bOutOfTolerance = true;
                            return;
                        }
                        // Both the combined array and this channel's own array are marked at the
                        // reading's index.
                        outOfTolerance[i2] = true;
                        ChannelOutOfTolerance[limitsIndex][i2] = true;
                    }
                }
                // The lower limit keeps its own segment index, so its segments may end at
                // different times from the upper ones.
                if (refLim.LowerLimitSelected)
                {
                    while (currentTime > lowerLimitTimeOfLastSegment)
                    {
                        segmentLRExcursionIndex += 1;
                        if (segmentLRExcursionIndex >= refLim.LowerProcessLimit.Count)
                        {
                            string sLog = "Current time into segment " + currentTime.ToString();
                            sLog += " is greater than the end time of the last segment in the lower reference limits.  ";
                            sLog += "Last segment time = " + lowerLimitTimeOfLastSegment.ToString() + ", last segment number = " + (segmentLRExcursionIndex - 1).ToString();
                            sLog += ", data index is " + i2.ToString();
                            logger.Error(sLog);
                            break;
                        }
                        lowerLimitValue = refLim.LowerProcessLimit.YValues[segmentLRExcursionIndex];
                        lowerLimitTimeOfLastSegment = refLim.LowerProcessLimit.XValues[segmentLRExcursionIndex];
                    }
                    if (segmentLRExcursionIndex >= refLim.LowerProcessLimit.Count)
                    {
                        break;
                    }
                    if (Convert.ToDouble(filteredData[i2]) < lowerLimitValue)
                    {
                        if (findOutOfLimitsOnly)
                        {
                            bOutOfTolerance = true;
                            return;
                        }
                        outOfTolerance[i2] = true;
                        ChannelOutOfTolerance[limitsIndex][i2] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Same time-segment walk as LimitsCheck, applied to one unpacked digital channel;
        /// channelIndex here is the bit position in the digital block, not an analog channel
        /// position.
        /// </summary>
        private void LimitsCheckDigital(Samplev1 sample, int channelIndex, float[] filteredData, bool[] outOfTolerance)
        {
            ReferenceLimit refLim = ReferenceLimits.RefList.Find(x => x.ChannelName == sample.DigitalChannelData[0].Channels[channelIndex].Id);
            if (refLim == null)
            {
                return;
            }
            if (!refLim.UpperLimitSelected || !refLim.LowerLimitSelected)
            {
                return;
            }
            // In find-only mode this stores a provisional WithinLimits;
            // CalculateReferenceLimitStatus writes the final result after all checks.
            if (findOutOfLimitsOnly)
                sample.ReferenceLimitsCheckResult = ReferenceLimitsCheckResult.WithinLimits;
            int upperLimitIdx = 0;
            int lowerLimitIdx = 0;
            var upperLimit = refLim.UpperProcessLimit.YValues[upperLimitIdx];
            var lowerLimit = refLim.LowerProcessLimit.YValues[lowerLimitIdx];
            var lastUpperLimitTime = refLim.UpperProcessLimit.XValues[upperLimitIdx];
            var lastLowerLimitTime = refLim.LowerProcessLimit.XValues[lowerLimitIdx];
            for (int i2 = 0; i2 < filteredData.Length; i2++)
            {
                // Time uses the digital block's sample rate and double precision.
                var currentTime = Convert.ToDouble(i2) / Convert.ToDouble(sample.DigitalChannelData[0].SampleRateInHz);
                if (refLim.UpperLimitSelected)
                {
                    while (currentTime > lastUpperLimitTime)
                    {
                        upperLimitIdx += 1;
                        if (upperLimitIdx >= refLim.UpperProcessLimit.Count)
                        {
                            string sLog = "Current time into segment " + currentTime.ToString();
                            sLog += " is greater than the end time of the last segment in the upper reference limits.  ";
                            sLog += "Last segment time = " + lastUpperLimitTime.ToString() + ", last segment number = " + (upperLimitIdx - 1).ToString();
                            sLog += ", data index is " + i2.ToString();
                            logger.Error(sLog);
                            break;
                        }
                        upperLimit = refLim.UpperProcessLimit.YValues[upperLimitIdx];
                        lastUpperLimitTime = refLim.UpperProcessLimit.XValues[upperLimitIdx];
                    }
                    if (upperLimitIdx >= refLim.UpperProcessLimit.Count)
                    {
                        break;
                    }
                    // Values are only 0 or 1, so for example an upper limit of 0.5 flags every
                    // reading where the bit is set.
                    if (Convert.ToDouble(filteredData[i2]) > upperLimit)
                    {
                        if (findOutOfLimitsOnly)
                        {
                            bOutOfTolerance = true;
                            return;
                        }
                        // Digital excursions mark only the combined array; ChannelOutOfTolerance
                        // holds analog channels alone.
                        outOfTolerance[i2] = true;
                    }
                }
                if (refLim.LowerLimitSelected)
                {
                    while (currentTime > lastLowerLimitTime)
                    {
                        lowerLimitIdx += 1;
                        if (lowerLimitIdx >= refLim.LowerProcessLimit.Count)
                        {
                            string sLog = "Current time into segment " + currentTime.ToString();
                            sLog += " is greater than the end time of the last segment in the lower reference limits.  ";
                            sLog += "Last segment time = " + lastLowerLimitTime.ToString() + ", last segment number = " + (lowerLimitIdx - 1).ToString();
                            sLog += ", data index is " + i2.ToString();
                            logger.Error(sLog);
                            break;
                        }
                        lowerLimit = refLim.LowerProcessLimit.YValues[lowerLimitIdx];
                        lastLowerLimitTime = refLim.LowerProcessLimit.XValues[lowerLimitIdx];
                    }
                    if (lowerLimitIdx >= refLim.LowerProcessLimit.Count)
                    {
                        break;
                    }
                    if (Convert.ToDouble(filteredData[i2]) < lowerLimit)
                    {
                        if (findOutOfLimitsOnly)
                        {
                            bOutOfTolerance = true;
                            return;
                        }
                        outOfTolerance[i2] = true;
                    }
                }
            }
        }
    }
}
