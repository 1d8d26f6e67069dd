/*
 * Holds one weld recording: descriptive fields, a binary header that describes the sample format,
 * and per-channel value lists. InitFromBuffer parses the header and creates channel objects sized
 * from it. The per-channel header loaders then run, and LoadChannelDataFromBuffer is called once
 * per consecutive chunk of interleaved data words. Between calls it keeps its place in the stream
 * through the private channelNumber and dataPointNumber cursor. AddMissingData fills zero header
 * fields from channel data that is already loaded, and Copy builds a new instance with freshly
 * copied channel lists.
 */
using System;
using System.Collections.Generic;
using NLog;

namespace WeldMonitorCommonClasses.Model
{
    public class Samplev1 : IDisposable
    {
        #region---Private Constants---
        private const Int32 SAMPLE_DATA_BUFFER_LENGTH = 36;      // This is the max of all versions of file header lengths (in bytes)
        #endregion

        #region---private fields---

        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Backing field for the ChannelData property; InitFromBuffer and Copy replace the whole
        /// list.
        /// </summary>
        private List<ChannelDatav1> channelData;

        #endregion
        #region---public fields---

        public Guid DbGuid { get; set; }

        #region---header data fields---
        public string Id { get; set; }
        public string Description { get; set; }
        public DateTime CreatedWhen { get; set; }
        public String Comment { get; set; }
        public String SerialNumber { get; set; }
        public Item Item { get; set; }
        public Weldment Weldment { get; set; }
        public Device Device { get; set; }
        public ReferenceLimits ReferenceLimits { get; set; }
        public ReferenceLimitsCheckResult ReferenceLimitsCheckResult { get; set; }
        public List<ChannelDatav1> ChannelData
        {
            get { return channelData; }
            set { channelData = value; }
        }
        public List<DigitalChannelData> DigitalChannelData { get; set; }
        public UInt32 HeaderVersion { get; set; }
        public Byte SampleDataType { get; set; }
        public Byte WordBytes { get; set; }
        public UInt32 SamplePeriodNs { get; set; }
        public UInt32 AnalogChannelCount { get; set; }
        public UInt32 DigitalChannelCount { get; set; }
        public UInt32 DataReadingsCount { get; set; }
        public UInt32 DataReadingSizeBytes { get; set; }
        public UInt32 DataSizeBytes { get; set; }
        #endregion

        public Single WeldDuration
        {
            get
            {
                // Converts the reading count times the period in nanoseconds to seconds; for
                // example 2000 readings at 500000 ns gives 1.0.
                return Convert.ToSingle(DataReadingsCount) * Convert.ToSingle(SamplePeriodNs) / Convert.ToSingle(1000000000);
            }
        }
        #endregion
        #region---Constructor and Dispose---

        /// <summary>
        /// Cursor into the interleaved data stream: the channel slot and reading index that the
        /// next chunk's first word belongs to. InitFromBuffer resets it and
        /// LoadChannelDataFromBuffer advances it.
        /// </summary>
        private int channelNumber = 0;
        private int dataPointNumber = 0;

        public Samplev1()
        {
        }

        ~Samplev1()
        {
        }
        #endregion
        #region---Methods---
        /// <summary>
        /// Header layout in bytes: version at 0, data type at 4, word size at 5, two pad bytes,
        /// then UInt32 values at 8 (period), 12 (analog count), 16 (digital count), 20 (reading
        /// count), 24 (reading size) and 28 (data size). Any exception is logged and rethrown.
        /// </summary>
        public void InitFromBuffer(Byte[] buffer)
        {
            try
            {
                Int32 byteOffset = 0;
                HeaderVersion = BitConverter.ToUInt32(buffer, byteOffset);
                byteOffset += sizeof(UInt32);
                SampleDataType = buffer[byteOffset++];
                WordBytes = buffer[byteOffset++];
                // A zero word size becomes 2, which keeps the bufferLength / WordBytes division in
                // LoadChannelDataFromBuffer from dividing by zero.
                if (WordBytes == 0)
                {
                    WordBytes = 2;
                }
                byteOffset += 2; // two byte align
                SamplePeriodNs = BitConverter.ToUInt32(buffer, byteOffset);
                // A zero period becomes 1 ns, so the period passed to the channels and used by
                // WeldDuration is never zero.
                if (SamplePeriodNs == 0) { SamplePeriodNs = 1; }
                byteOffset += sizeof(Int32);
                AnalogChannelCount = BitConverter.ToUInt32(buffer, byteOffset);
                byteOffset += sizeof(UInt32);
                DigitalChannelCount = BitConverter.ToUInt32(buffer, byteOffset);
                byteOffset += sizeof(UInt32);
                DataReadingsCount = BitConverter.ToUInt32(buffer, byteOffset);
                byteOffset += sizeof(UInt32);
                logger.Info("DataReadingsCount = " + DataReadingsCount.ToString());
                DataReadingSizeBytes = BitConverter.ToUInt32(buffer, byteOffset);
                byteOffset += sizeof(UInt32);
                DataSizeBytes = BitConverter.ToUInt32(buffer, byteOffset);

                ChannelData = new List<ChannelDatav1>();
                // Creates one channel object per analog channel, each set up from the period and
                // the reading count.
                for (int idx = 0; idx < AnalogChannelCount; idx++)
                {
                    ChannelDatav1 cd = new ChannelDatav1();
                    cd.InitFromSampleHeaderData(SamplePeriodNs, DataReadingsCount);
                    this.ChannelData.Add(cd);
                }
                DigitalChannelData = new List<DigitalChannelData>();
                // However many digital channels the header reports, they share one combined entry
                // at index 0. It starts out flagged Empty, and LoadChannelDataFromBuffer skips
                // storing digital words while that flag is set.
                if (DigitalChannelCount > 0)
                {
                    DigitalChannelData dcd = new DigitalChannelData();
                    dcd.InitFromSampleHeaderData(SamplePeriodNs, DataReadingsCount);
                    dcd.Empty = true ;
                    DigitalChannelData.Add(dcd);
                }
                // Restarts the cursor so the first data chunk begins at channel slot 0, reading 0.
                channelNumber = 0;
                dataPointNumber = 0;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error from Samplev1.InitFromBuffer");

                throw;
            }
        }
        #region--use to load from file--
        public void LoadAnalogChannelHeaderDataFromBuffer(Byte[] buffer, Int32 channelNumber)
        {
            // The List indexer throws ArgumentOutOfRangeException when channelNumber is outside
            // the analog channel count.
            ChannelData[channelNumber].LoadAnalogChannelHeaderDataFromBuffer(buffer, DataReadingsCount, WordBytes);
        }

        public void LoadDigitalChannelHeaderDataFromBuffer(Byte[] buffer, Int32 channelNumber)
        {
            // Every digital header goes to the single combined entry at index 0, whatever
            // channelNumber is passed.
            DigitalChannelData[0].LoadDigitalChannelHeaderDataFromBuffer(buffer, DataReadingsCount, WordBytes);
        }

        /// <summary>
        /// The stream holds one word per channel slot per reading: the analog channels in order,
        /// then one digital word if any digital channels exist. Each word's slot and reading come
        /// from its position plus the saved cursor. Both ref counters advance by the buffer's
        /// length in bytes.
        /// </summary>
        public void LoadChannelDataFromBuffer(Byte[] buffer, ref Int32 bufferOffset, ref Int32 bufferIndex)
        {
            try
            {
                Int32 startingBufferOffset = bufferOffset;
                Int32 startingBufferIndex = bufferIndex;
                Int32 bufferLength = buffer.Length;
                Int32 bufferLengthInWords = bufferLength / WordBytes;
                Int32 startingChannelNumber = channelNumber;
                Int32 startingDataPointNumber = dataPointNumber;
                // All digital channels together take a single slot; for example 3 analog channels
                // plus digital gives 4 slots.
                Int32 numberOfChannels = Convert.ToInt32(AnalogChannelCount) + (Convert.ToInt32(DigitalChannelCount) > 0 ? 1 : 0);
                Int32 counter = startingBufferIndex;
                while (counter < bufferLengthInWords)
                {
                    // An error on one word is logged and the loop goes on to the next word.
                    try
                    {
                        UInt32 value = 0;
                        // Only 2-byte and 4-byte words are decoded; any other size logs an error
                        // and the value 0 is still stored.
                        if (WordBytes == sizeof(UInt16))
                        {
                            value = BitConverter.ToUInt16(buffer, counter * WordBytes);
                        }
                        else if (WordBytes == sizeof(UInt32))
                        {
                            value = BitConverter.ToUInt32(buffer, counter * WordBytes);
                        }
                        else
                        {
                            logger.Error("Unable to convert data.  WordSize = " + WordBytes.ToString());
                        }

                        // Example with 4 slots and a saved cursor of slot 2, reading 5: counter 0
                        // maps to slot 2, reading 5, and counter 2 maps to slot 0, reading 6.
                        int cn = (startingChannelNumber + counter) % numberOfChannels;
                        int dpn = startingDataPointNumber + (startingChannelNumber + counter) / numberOfChannels;
                        // Slots below the analog count go to that analog channel; the one
                        // remaining slot goes to the combined digital entry.
                        if (cn < AnalogChannelCount)
                        {
                            if (!ChannelData[cn].Empty)
                            {
                                ChannelData[cn].AddDataValue(value, dpn);
                            }
                        }
                        else
                        {
                            if (!this.DigitalChannelData[0].Empty)
                            {
                                this.DigitalChannelData[0].AddDataValue(value, dpn);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Error moving data to channel buffers.");
                        logger.Error(ex);
                    }
                    counter++;
                }
                bufferIndex += buffer.Length;
                bufferOffset += buffer.Length;
                // Carries the cursor forward by the whole buffer's word count, so trailing bytes
                // short of a full word are dropped. A 10-word chunk that starts at slot 2, reading
                // 5 leaves slot 0, reading 8.
                channelNumber = (startingChannelNumber + bufferLengthInWords) % numberOfChannels;
                dataPointNumber = startingDataPointNumber + (startingChannelNumber + bufferLengthInWords) / numberOfChannels;

            }
            catch (Exception ex)
            {
                // Unlike InitFromBuffer, errors here are only logged and are not rethrown to the
                // caller.
                logger.Error("Error from Samplev1.LoadChannelDataFromBuffer");
                logger.Error(ex.Message);
            }
        }
        #endregion
        #region---copy utility---
        /// <summary>
        /// DbGuid is set to Guid.Empty, and Item is copied only when it is non-null. Weldment,
        /// Device and both reference-limit properties stay null in the copy, and the load cursor
        /// restarts at zero. ChannelData and DigitalChannelData must be non-null, or the foreach
        /// loops throw NullReferenceException.
        /// </summary>
        public Samplev1 Copy()
        {
            Samplev1 sample = new Samplev1();
            sample.DbGuid = Guid.Empty;
            sample.Id = this.Id;
            sample.Description = this.Description;
            sample.CreatedWhen = this.CreatedWhen;
            sample.Comment = this.Comment;

            if (Item != null)
            {
                sample.Item = this.Item.Copy();
            }
            sample.SerialNumber = this.SerialNumber;
            sample.ChannelData = new List<ChannelDatav1>();
            foreach (ChannelDatav1 channelDatav1 in this.ChannelData)
            {
                sample.ChannelData.Add(channelDatav1.Copy());
            }
            sample.DigitalChannelData = new List<DigitalChannelData>();
            foreach (DigitalChannelData digitalChannelData in this.DigitalChannelData)
            {
                sample.DigitalChannelData.Add(digitalChannelData.Copy());
            }
            sample.HeaderVersion = this.HeaderVersion;
            sample.SampleDataType = this.SampleDataType;
            sample.WordBytes = this.WordBytes;
            sample.SamplePeriodNs = this.SamplePeriodNs;
            sample.AnalogChannelCount = this.AnalogChannelCount;
            sample.DigitalChannelCount = this.DigitalChannelCount;
            sample.DataReadingsCount = this.DataReadingsCount;
            sample.DataReadingSizeBytes = this.DataReadingSizeBytes;
            sample.DataSizeBytes = this.DataSizeBytes;

            return sample;
        }
        #endregion
        /// <summary>
        /// Fills only header fields that are still zero, taking values from the first analog
        /// channel. For example, 4 channels at 20000 Hz with 1000 UInt16 points give a period of
        /// 50000 ns, WordBytes 2, DataReadingSizeBytes 8 and DataSizeBytes 8000.
        /// </summary>
        public void AddMissingData()
        {
            if (AnalogChannelCount == 0)
                AnalogChannelCount = (UInt32)ChannelData.Count;

            if (ChannelData.Count > 0)
            {
                if (SamplePeriodNs == 0)
                {
                    if (ChannelData[0].SampleRateInHz != 0)
                    {
                        SamplePeriodNs = (UInt32)(1000000000UL / Convert.ToUInt64(ChannelData[0].SampleRateInHz));
                    }
                }
                if (DataReadingsCount == 0)
                    DataReadingsCount = (UInt32)ChannelData[0].Data.Length;

                if (DataReadingsCount != 0)
                {
                    // The runtime type of the first data value picks the word size: UInt16 gives 2
                    // and UInt32 gives 4. Any other type leaves WordBytes unchanged.
                    Type arrayType = ChannelData[0].Data[0].GetType();
                    if (arrayType == Type.GetType("System.UInt16"))
                    {
                        if (WordBytes == 0)
                            WordBytes = 2;
                    }
                    else if (arrayType == Type.GetType("System.UInt32"))
                    {
                        if (WordBytes == 0)
                            WordBytes = 4;

                    }
                }

                // The reading size counts only analog words, with no digital slot.
                if (DataReadingSizeBytes == 0)
                    DataReadingSizeBytes = AnalogChannelCount * WordBytes;
                if (DataSizeBytes == 0)
                    DataSizeBytes = DataReadingsCount * DataReadingSizeBytes;

            }
        }
        #endregion
        #region---IDisposable---
        /// <summary>
        /// Follows the standard dispose pattern, though no resources are released. SuppressFinalize
        /// skips the empty finalizer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        bool disposed = false;
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag turns repeated Dispose calls into no-ops.
            if (disposed)
                return;

            if (disposing)
            {

            }
            disposed = true;
        }

        #endregion
    }
}
