/*
 * Holds one channel's readings from a recorded sample, together with the metadata needed to turn
 * raw integers into scaled values. Typical order is InitFromSampleHeaderData for rate and
 * duration, then LoadAnalogChannelHeaderDataFromBuffer to build Channel and size the raw buffer,
 * then AddDataValue per reading, then ConvertToFloat. Raw readings live in a dynamic array whose
 * element type (UInt16 or UInt32) follows the channel's bit width. ConvertToFloat fills FloatData
 * through GetScaledValue and ConvertDataValueToDouble, and Copy duplicates every array rather than
 * sharing it.
 */
using System;
using System.Xml.Serialization;
using NLog;
using System.Threading.Tasks;

namespace WeldMonitorCommonClasses.Model
{
    public class ChannelDatav1
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        // The following attribute tells the serializer to ignore the property.
        [XmlIgnore]
        private dynamic data;

        public Guid DbGuid { get; set; }

        /// <summary>
        /// Only the raw buffer is skipped by XML serialization; FloatData and FilteredData are
        /// still written out.
        /// </summary>
        [XmlIgnore]
        public dynamic Data
        {
            get { return data; }
            set { data = value; }
        }

        public float[] FloatData { get; set; }

        public float[] FilteredData { get; set; }

        public Channelv1 Channel { get; set; }

        public DateTime CreatedWhen { get; set; }

        public float SampleRateInHz { get; set; }

        public Double DurationInSeconds { get; set; }

        public Double Scale { get; set; }

        public Double Offset { get; set; }

        public String Units { get; set; }

        public Byte Flags { get; set; }

        public Byte DataValueSizeBits { get; set; }

        public bool Empty { get; set; } = false;

        public string SampleId { get; set; }


        public ChannelDatav1()
        {
		}

        public void InitFromSampleHeaderData(uint samplePeriodNs, uint dataReadingsCount)
        {
            if(samplePeriodNs != 0)
            {
                // The division is done in unsigned integer arithmetic before conversion, so the
                // rate is truncated: a 3000 ns period gives 333333 Hz, and any period above
                // 1000000000 ns gives 0.
                SampleRateInHz = Convert.ToSingle(1000000000 / samplePeriodNs);

                // A truncated rate of 0 leaves DurationInSeconds untouched instead of dividing by
                // zero.
                if(SampleRateInHz > 0)
                {
                    // Example: 10000 readings at 20000 Hz gives 0.5 seconds.
                    DurationInSeconds = Convert.ToSingle(dataReadingsCount) / SampleRateInHz;
                }
            }
		}

        public void LoadAnalogChannelHeaderDataFromBuffer(byte[] buffer, uint numberOfDataPoints, uint bytesPerDataPoint)
        {
            // A fresh Channel replaces any previous one and must exist before AddDataValue or
            // ConvertDataValueToDouble, which both read its bit width and signedness.
            Channel = new Channelv1();

            Channel.LoadAnalogChannelHeaderDataFromBuffer(buffer);

            // we only support 16 and 32 bit data right now
            if (Channel.DataSizeInBits > 16)
            {
                // Widths above 16 bits get 32-bit storage; every width of 16 or less, including
                // 8-bit, is stored as UInt16.
                Data = new UInt32[numberOfDataPoints];
            }
            else
            {
                Data = new UInt16[numberOfDataPoints];
            }

            Scale = Channel.Scale;
            Offset = Channel.Offset;
            Units = Channel.Units;
            Flags = Channel.Flags;
            DataValueSizeBits = Convert.ToByte(Channel.DataSizeInBits);
        }

        public ChannelDatav1 Copy()
        {
            ChannelDatav1 retVal = new ChannelDatav1();

            retVal.DbGuid = this.DbGuid;

            // The new buffer's element type comes from the channel's bit width, matching the rule
            // used when the buffer was first allocated.
            if (Channel != null && Data != null)
            {
                // we only support 16 and 32 bit data right now


                if (Channel.DataSizeInBits > 16)
                {
                    retVal.Data = new UInt32[Data.Length];
                }
                else
                {
                    retVal.Data = new UInt16[Data.Length];
                }
            }

            if (Data != null)
            {
                // Elements are copied one by one so the copy never shares the source buffer.
                for (int i = 0; i < Data.Length; i++)
                {
                    retVal.Data[i] = Data[i];
                }
            }

            retVal.CreatedWhen = this.CreatedWhen;
            retVal.SampleRateInHz = this.SampleRateInHz;
            retVal.DurationInSeconds = this.DurationInSeconds;
            retVal.Scale = this.Scale;
            retVal.Offset = this.Offset;
            retVal.Units = this.Units;

            if (FloatData != null)
            {
                retVal.FloatData = new float[FloatData.Length];

                for (int i = 0; i < FloatData.Length; i++)
                {
                    retVal.FloatData[i] = FloatData[i];
                }
            }

            if(FilteredData != null)
            {
                retVal.FilteredData = new float[FilteredData.Length];

                for (int i = 0; i < FilteredData.Length; i++)
                {
                    retVal.FilteredData[i] = FilteredData[i];
                }
            }

            if (Channel != null)
            {
                // Channel is duplicated through its own Copy rather than shared between the two
                // objects.
                retVal.Channel = Channel.Copy();
            }

            retVal.Flags = Flags;
            retVal.DataValueSizeBits = DataValueSizeBits;

            retVal.Empty = this.Empty;

            if (SampleId != null)
            {
                retVal.SampleId = SampleId;
            }

            return retVal;
        }

        /// <summary>
        /// Data must already be allocated, and dataPointNumber must lie between 0 and the buffer
        /// length minus one.
        /// </summary>
        public void AddDataValue(uint dataValue, int dataPointNumber)
        {
            // add the point to the data buffer
            // we only support 16 and 32 bit data right now
            if (Channel.DataSizeInBits > 16)
            {
                Data[dataPointNumber] = dataValue;
            }
            else
            {
                // Convert.ToUInt16 throws OverflowException for values above 65535 instead of
                // truncating them.
                Data[dataPointNumber] = Convert.ToUInt16(dataValue);
            }
        }

        public double ConvertDataValueToDouble(int dataIndex)
        {
            double retVal = 0;

            try
            {
                // The raw unsigned reading is widened to double before any sign handling.
                retVal = (double)((dynamic)Data)[dataIndex];

                // apply twos complement if necessary
                if (Channel.Unsigned == false)
                {
                    // Readings above max - 1 have the top bit set and are shifted down by 2 * max.
                    // For a 16-bit signed channel, max is 32768, so a raw 65535 becomes 65535 -
                    // 65536 = -1.
                    double max = Math.Pow(2, Channel.DataSizeInBits - 1);

                    if (retVal > (max - 1))
                    {
                        retVal -= 2 * max;
                    }
                }
            }
            catch (Exception connError)
            {
                // Any failure is logged and swallowed, so the caller gets whatever retVal held at
                // that point, which is 0 when the read itself failed.
                logger.Error("Error converting channel data value.");
                logger.Error(connError.Message);

                // Checking the index first keeps the diagnostic message from indexing past the end
                // of the buffer a second time.
                if(dataIndex >= ((dynamic)Data).Length)
                {
                    logger.Error("Index= " 
                        + dataIndex.ToString() 
                        + ", unsigned= " 
                        + Channel.Unsigned.ToString()
                        + ", datasize= "
                        + Channel.DataSizeInBits.ToString()
                        );
                }
                else
                {
                    logger.Error("Value = "
                    + ((dynamic)Data)[dataIndex].ToString()
                    + ", Index= "
                    + dataIndex.ToString()
                    + ", unsigned= "
                    + Channel.Unsigned.ToString()
                    + ", datasize= "
                    + Channel.DataSizeInBits.ToString()
                    );
                }
            }

            return retVal;
        }

        public float GetScaledValue(int dataIndex)
        {
            // Applies the linear calibration value * Scale + Offset, so a reading of -1 with Scale
            // 0.5 and Offset 10 gives 9.5.
            return Convert.ToSingle(ConvertDataValueToDouble(dataIndex) * Scale + Offset);
        }

        public void ConvertToFloat()
        {
            int dataLength = ((dynamic)Data).Length;

            FloatData = new float[dataLength];

            // Each iteration writes only its own index of FloatData, so the parallel loop needs no
            // locking. Elements that fail to convert come out as scaled 0, which equals Offset.
            Parallel.For(0, dataLength, i2 =>
            {
                FloatData[i2] = GetScaledValue(i2);
            });
        }
    }

}
