/*
 * Holds one capture of digital channels and its sample values. InitFromSampleHeaderData must run
 * first, because it creates the channel list and derives the sample rate and duration. Channel
 * headers are then loaded from buffers, and the first non-empty channel decides whether the shared
 * Data array is a ushort[] or a uint[]. AddDataValue fills that array by index, and Copy builds an
 * independent copy of the channels and values.
 */
using System;
using System.Collections.Generic;

using NLog;

namespace WeldMonitorCommonClasses.Model
{
    public class DigitalChannelData
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public Guid DbGuid { get; set; }
        public dynamic Data { get; set; }
        public List<DigitalChannel> Channels { get; set; }
        public DateTime CreatedWhen { get; set; }
        public float SampleRateInHz { get; set; }
        public double DurationInSeconds { get; set; }
        public bool Empty { get; set; } = false;

        public DigitalChannelData() { }

        public void InitFromSampleHeaderData(uint samplePeriodNs, uint dataReadingsCount)
        {
            Channels = new List<DigitalChannel>();
            if (samplePeriodNs != 0)
            {
                // Integer division truncates before the conversion: a 1000 ns period gives
                // 1,000,000 Hz and a 3 ns period gives 333,333,333 Hz. A zero period leaves the
                // rate and the duration unchanged.
                SampleRateInHz = Convert.ToSingle(1000000000u / samplePeriodNs);
                // For example, 5000 readings at 1,000,000 Hz give 0.005 seconds.
                DurationInSeconds = Convert.ToSingle(dataReadingsCount) / SampleRateInHz;
            }
        }

        public void LoadDigitalChannelHeaderDataFromBuffer(byte[] buffer, uint numberOfDataPoints, uint bytesPerDataPoint)
        {
            DigitalChannel digitalChannel = new DigitalChannel();
            digitalChannel.LoadDigitalChannelHeaderDataFromBuffer(buffer);
            Channels.Add(digitalChannel);
            // Data is allocated only when the first channel added is non-empty; later channels and
            // an empty first channel leave it as it was.
            if (Channels.Count == 1 && !digitalChannel.Empty)
            {
                Empty = false;
                if (bytesPerDataPoint <= 2)
                {
                    Data = new ushort[numberOfDataPoints];
                }
                else
                {
                    Data = new uint[numberOfDataPoints];
                }
            }
        }

        public DigitalChannelData Copy()
        {
            DigitalChannelData newDigitalChannelData = new DigitalChannelData();

            newDigitalChannelData.DbGuid = DbGuid;
            if (Data != null)
            {
                // The copy stores the values in a new uint[] whatever the source array type was.
                newDigitalChannelData.Data = new uint[Data.Length];
                for (int i = 0; i < Data.Length; i++)
                {
                    newDigitalChannelData.Data[i] = Data[i];
                }
            }
            newDigitalChannelData.CreatedWhen = CreatedWhen;
            newDigitalChannelData.SampleRateInHz = SampleRateInHz;
            newDigitalChannelData.DurationInSeconds = DurationInSeconds;
            newDigitalChannelData.Channels = new List<DigitalChannel>();
            foreach (DigitalChannel digitalChannel in Channels)
            {
                newDigitalChannelData.Channels.Add(digitalChannel.Copy());
            }
            return newDigitalChannelData;
        }

        public void AddDataValue(uint dataValue, int dataPointNumber)
        {
            // Convert.ToUInt16 throws OverflowException for values above 65535 when Data is a
            // ushort[].
            if (Data is uint[])
            {
                Data[dataPointNumber] = dataValue;
            }
            else
            {
                Data[dataPointNumber] = Convert.ToUInt16(dataValue);
            }
        }
    }
}
