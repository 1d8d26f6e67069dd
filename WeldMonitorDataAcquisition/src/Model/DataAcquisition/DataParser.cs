/*
 * Parses a byte stream drained from a RingBuffer into a sample in three stages: a length-prefixed
 * sample header, one length-prefixed header per analog and then per digital channel, and finally
 * the raw data block. StateMachine is meant to be called again and again as bytes arrive. A stage
 * that finds too few bytes sets exitParsingIteration, so the call returns and the next call
 * resumes at the same stage. Boolean flags and counters hold progress between calls. Events report
 * the start of acquisition, a parsed header, each data chunk and the end of a sample; in
 * multi-sample mode, completed samples are collected and EndOfSample fires only when the set is
 * done.
 */
using NLog;
using System;
using System.IO;
using WeldMonitorCommonClasses.Model;

namespace WeldMonitorDataAcquisition.Model.DataAcquisition
{
    public class DataParser
    {
        /// <summary>
        /// Kept across samples so that, in multi-sample mode, each completed sample is added to the
        /// same set.
        /// </summary>
        private MultipleSamples multiSamples = new MultipleSamples();
        /// <summary>
        /// Created by ProcessHeader; the channel-header and data stages dereference it, so they
        /// rely on a header having been parsed first.
        /// </summary>
        private Samplev1 sample;
        public RingBuffer RingBuffer { get; set; }
        private bool sampleHeaderRead = false;
        private bool channelHeadersRead = false;
        /// <summary>
        /// Reset at the start of each StateMachine call; every caller checks it right after a
        /// stage, so no later stage reads bytes out of order.
        /// </summary>
        private bool exitParsingIteration = false;
        public bool SampleDataCollectionInProcess { get; set; } = false;
        private bool sampleHeaderSizeRead = false;
        /// <summary>
        /// The size counts its own 4-byte prefix, which is why the header body read is
        /// sampleHeaderSize - 4 bytes.
        /// </summary>
        private uint sampleHeaderSize = 0;
        private int numberAnalogChannelHeadersReceived = 0;
        private int numberDigitalChannelHeadersReceived = 0;
        private bool channelHeaderSizeRead = false;
        /// <summary>
        /// Shared by the analog and digital stages; a value of 0 marks an empty channel that has no
        /// body bytes.
        /// </summary>
        private uint channelHeaderSize = 0;
        private uint numberOfDataBytesReceived = 0;
        public event EventHandler DataAcquisitionStarted;
        public event EventHandler HeaderReceived;
        public event EventHandler DataReceived;
        public event EventHandler EndOfSample;

        private static Logger logger = LogManager.GetCurrentClassLogger();

        public DataParser()
        {

        }

        public void StateMachine()
        {
            try
            {
                // Cleared so a stall from the previous call does not stop this one.
                exitParsingIteration = false;

                if (!sampleHeaderRead)
                {
                    ProcessSampleHeader();
                }

                if (exitParsingIteration) { return; }

                if (!channelHeadersRead)
                {
                    ProcessChannelHeaders();
                }

                if (exitParsingIteration) { return; }

                // Also runs in the same call that finishes the headers, so any data bytes already
                // buffered are consumed right away.
                ProcessData();
                if (exitParsingIteration) { return; }
            }
            catch (Exception e)
            {
                logger.Error("Error during data stream parsing");
                logger.Error(e);
                // Rethrown after logging; the parser flags are left as they were when the error
                // occurred.
                throw;
            }
        }

        public void ProcessSampleHeader()
        {
            // Fires DataAcquisitionStarted once per sample, on the first call that sees any
            // buffered byte; ProcessData clears the flag when the sample completes. Events are
            // invoked directly, so subscribers must be attached before parsing starts.
            if (!SampleDataCollectionInProcess)
            {
                if (RingBuffer.Available  > 0)
                {
                    SampleDataCollectionInProcess = true;
                    DataAcquisitionStarted(this, EventArgs.Empty);
                }
            }

            if (!sampleHeaderSizeRead)
            {
                ProcessHeaderSize();
                if (exitParsingIteration) { return; }
            }

            if (sampleHeaderSizeRead)
            {
                ProcessHeader();
                if (exitParsingIteration) { return; }
            }
        }

        public void ProcessHeaderSize()
        {
            if (RingBuffer.Available < 4)
            {
                exitParsingIteration = true;
            }
            else
            {
                byte[] buffer = RingBuffer.FastRemove(4);
                // Decoded in machine byte order. For example, a value of 20 means 16 more header
                // bytes follow.
                sampleHeaderSize = BitConverter.ToUInt32(buffer, 0);
                // A size below 4 could not even cover its own prefix, and as a uint, size - 4
                // would wrap to a huge value.
                if (sampleHeaderSize < 4)
                {
                    throw new InvalidDataException("Invalid sample header size: " + sampleHeaderSize);
                }
                sampleHeaderSizeRead = true;
            }
        }

        public void ProcessHeader()
        {
            if (RingBuffer.Available < Convert.ToInt32(sampleHeaderSize - 4))
            {
                exitParsingIteration = true;
            }
            else
            {
                byte[] buffer = RingBuffer.FastRemove(sampleHeaderSize - 4);
                sample = CreateSampleFromDataBuffer(buffer);

                // Resets the per-sample channel and data counters, so the channel-header stage
                // starts fresh for this sample.
                HeaderReceived(this, new DataAcquisitionEventArgs { Sample = sample});
                channelHeadersRead = false;
                numberAnalogChannelHeadersReceived = 0;
                numberDigitalChannelHeadersReceived = 0;
                numberOfDataBytesReceived = 0;
                channelHeaderSizeRead = false;
                sampleHeaderRead = true;
            }
        }

        public Samplev1 CreateSampleFromDataBuffer(byte[] dataBuffer)
        {
            Samplev1 sample = new Samplev1();
            sample.CreatedWhen = DateTime.Now;
            // The Id has one-second resolution, so two samples created in the same second get the
            // same Id.
            sample.Id = sample.CreatedWhen.ToString("yyyyMMdd_HHmmss");
            sample.InitFromBuffer(dataBuffer);
            return sample;
        }

        public void ProcessChannelHeaders()
        {
            // Each pass reads one analog header. The loop ends either when all headers are read or
            // when bytes run out, and the counter keeps its place for the next call.
            while (numberAnalogChannelHeadersReceived < sample.AnalogChannelCount)
            {
                ProcessAnalogChannel();
                if (exitParsingIteration) { return; }
            }

            if (numberAnalogChannelHeadersReceived >= sample.AnalogChannelCount)
            {
                while (numberDigitalChannelHeadersReceived < sample.DigitalChannelCount)
                {
                    ProcessDigitalChannel();
                    if (exitParsingIteration) { return; }
                }
                channelHeadersRead = true;
            }
        }

        public void ProcessAnalogChannel()
        {
            if (!channelHeaderSizeRead)
            {
                ProcessAnalogChannelHeaderSize();
                if (exitParsingIteration) { return; }
            }

            if (channelHeaderSizeRead)
            {
                ProcessAnalogChannelHeader();
                if (exitParsingIteration) { return; }
            }
        }

        public void ProcessAnalogChannelHeaderSize()
        {
            if (RingBuffer.Available < 4)   // Wait for at least 4 bytes to be available
            {
                exitParsingIteration = true;
            }
            else
            {
                byte[] buffer = RingBuffer.FastRemove(4);
                channelHeaderSize = BitConverter.ToUInt32(buffer, 0);
                // Zero is allowed and means an empty channel; values 1 to 3 are rejected because
                // they cannot cover the prefix.
                if (channelHeaderSize != 0 && channelHeaderSize < 4)
                {
                    throw new InvalidDataException("Invalid analog channel header size: " + channelHeaderSize);
                }
                channelHeaderSizeRead = true;
            }
        }

        public void ProcessAnalogChannelHeader()
        {
            if (channelHeaderSize == 0) // Empty channel
            {
                // An empty channel consumes no further bytes. The slot at the current index is
                // marked and the index advances.
                sample.ChannelData[numberAnalogChannelHeadersReceived++].Empty = true;
                channelHeaderSizeRead = false;
            }

            else
            {
                // For example, a size of 12 waits for 8 body bytes.
                if (RingBuffer.Available < (channelHeaderSize - 4))  // Wait until all of the channel header's bytes are available
                {
                    exitParsingIteration = true;
                }

                else
                {
                    byte[] dataBuffer = RingBuffer.FastRemove(channelHeaderSize - 4);
                    // The post-increment passes the current channel index and then advances it for
                    // the next header.
                    sample.LoadAnalogChannelHeaderDataFromBuffer(dataBuffer, numberAnalogChannelHeadersReceived++);
                    channelHeaderSizeRead = false;
                }
            }
        }

        public void ProcessDigitalChannel()
        {
            if (!channelHeaderSizeRead)
            {
                ProcessDigitalChannelHeaderSize();
            }

            // The check is placed between the size and body steps, so a short buffer stops the
            // stage before the body is attempted.
            if (exitParsingIteration) { return; }

            if (channelHeaderSizeRead)
            {
                ProcessDigitalChannelHeader();
            }
        }

        public void ProcessDigitalChannelHeaderSize()
        {
            if (RingBuffer.Available < 4)   // Wait for at least 4 bytes to be available
            {
                exitParsingIteration = true;
            }
            else
            {
                byte[] buffer = RingBuffer.FastRemove(4);
                channelHeaderSize = BitConverter.ToUInt32(buffer, 0);
                if (channelHeaderSize != 0 && channelHeaderSize < 4)
                {
                    throw new InvalidDataException("Invalid digital channel header size: " + channelHeaderSize);
                }
                channelHeaderSizeRead = true;
            }
        }

        public void ProcessDigitalChannelHeader()
        {
            if (channelHeaderSize == 0) // Empty channel
            {
                // The new entry is indexed by the counter, which relies on the list's count
                // equalling the number of digital headers already handled.
                sample.DigitalChannelData[0].Channels.Add(new DigitalChannel());
                sample.DigitalChannelData[0].Channels[numberDigitalChannelHeadersReceived++].Empty = true;
                channelHeaderSizeRead = false;
            }

            else
            {
                if (RingBuffer.Available < (channelHeaderSize - 4))  // Wait until all of the channel header's bytes are available
                {
                    exitParsingIteration = true;
                }

                else
                {
                    byte[] dataBuffer = RingBuffer.FastRemove(channelHeaderSize - 4);
                    sample.LoadDigitalChannelHeaderDataFromBuffer(dataBuffer, numberDigitalChannelHeadersReceived++);
                    channelHeaderSizeRead = false;
                }
            }
        }

        public void ProcessData()
        {
            // The number of bytes still owed to the current sample.
            uint numBytesRemainingToReceive = sample.DataSizeBytes - numberOfDataBytesReceived;
            int ringBufferSize = RingBuffer.Available;
            if (ringBufferSize == 0)
            {
                exitParsingIteration = true;
                return;
            }

            byte[] rawData;
            // Removes no more than this sample still needs, so bytes belonging to the next sample
            // stay in the buffer.
            if (ringBufferSize >= numBytesRemainingToReceive)
            {
                rawData = RingBuffer.FastRemove(numBytesRemainingToReceive);
            }
            else
            {
                // Rounds down to whole readings. With 100 bytes buffered and 12-byte readings, 96
                // are taken and 4 wait for the next call. If less than one reading is buffered,
                // zero bytes are taken.
                uint numBytesToDeQueue = ((Convert.ToUInt32(ringBufferSize) / sample.DataReadingSizeBytes) * sample.DataReadingSizeBytes);
                rawData = RingBuffer.FastRemove(numBytesToDeQueue);
            }

            // Both indices start at 0 for each chunk and are passed by reference into the loader.
            int analogDataIndex = 0;
            int digitalDataIndex = 0;
            sample.LoadChannelDataFromBuffer(rawData, ref analogDataIndex, ref digitalDataIndex);

            numberOfDataBytesReceived += Convert.ToUInt32(rawData.Length);

            // Reports the running total for this sample, not the size of this chunk.
            DataReceived(this, new DataAcquisitionEventArgs { NumberOfBytesReceived = numberOfDataBytesReceived });

            // Clearing these flags sends the next StateMachine call back to the sample-header
            // stage; channelHeadersRead is reset later, by ProcessHeader.
            if (numberOfDataBytesReceived >= sample.DataSizeBytes)
            {
                logger.Info("Data Acq Complete");
                SampleDataCollectionInProcess = false;

                sampleHeaderRead = false;
                sampleHeaderSizeRead = false;

                if(WeldMonitorStateStatic.WeldMonitorState.IsMultiSample)
                {
                    // Each completed sample goes into the set, and the event fires only once
                    // RemainingSamples reaches 0.
                    multiSamples.ProcessMultipleSamples(sample);
                    if (multiSamples.RemainingSamples == 0)
                    {
                        // The combined result replaces the current sample, and the processed count
                        // is then reset so that a new set can begin.
                        sample = multiSamples.multiSample.Copy();
                        EndOfSample(this, new DataAcquisitionEventArgs { MultiSample = multiSamples.multiSample });
                        multiSamples.numberSamplesProcessed = 0;
                    }
                }
                else
                {
                    // In single-sample mode, listeners receive no sample in the arguments.
                    EndOfSample(this, EventArgs.Empty);
                }
            }
        }
    }
}
