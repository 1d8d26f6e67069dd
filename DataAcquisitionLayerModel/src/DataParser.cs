/*
 * Parses the byte stream of acquisition samples from a ring buffer on a worker thread, as a
 * resumable state machine. Each sample is a 4-byte header size, then the rest of the header, then
 * one size-prefixed header per analog and per digital channel, then DataSizeBytes of readings.
 * Each wake of ResetEvent runs one pass. A step that finds too few bytes sets exitParsingIteration
 * and returns, and the flags and counters keep its place for the next wake. Events report start,
 * header, data progress and end of each sample, and any exception ends the thread after notifying
 * subscribers.
 */
using System;
using System.Threading;
using WeldMonitorCommonClasses.Model;
using NLog;

namespace DataAcquisitionLayer.Model
{
    internal class DataParser
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private MultipleSamples multiSamples = new MultipleSamples();
        private Samplev1 sample;
        /// <summary>
        /// True once the complete sample header has been parsed for the current sample; cleared
        /// when its data is complete.
        /// </summary>
        private bool sampleHeaderRead = false;
        /// <summary>
        /// True once all analog and digital channel headers of the current sample are parsed;
        /// cleared by ProcessHeader.
        /// </summary>
        private bool channelHeadersRead = false;
        /// <summary>
        /// Set by any step that lacks bytes, telling every caller up the chain to stop this pass
        /// without losing state.
        /// </summary>
        private bool exitParsingIteration = false;

        // Properties:
        private bool SampleDataCollectionInProcess { get; set; } = false;
        /// <summary>
        /// True when the 4-byte size of the sample header has been consumed but the header body has
        /// not.
        /// </summary>
        private bool sampleHeaderSizeRead = false;
        private UInt32 sampleHeaderSize = 0;
        /// <summary>
        /// Index of the next analog channel header; it also indexes ChannelData.
        /// </summary>
        private int numberAnalogChannelHeadersReceived = 0;
        private int numberDigitalChannelHeadersReceived = 0;
        /// <summary>
        /// Shared by analog and digital channel parsing, because channel headers are read strictly
        /// one after another.
        /// </summary>
        private bool channelHeaderSizeRead = false;
        private UInt32 channelHeaderSize = 0;
        /// <summary>
        /// Running count of data bytes for the current sample, compared against DataSizeBytes.
        /// </summary>
        private UInt32 numberOfDataBytesReceived = 0;
        
        // constructor:
        public DataParser()
        {
        }


        /// <summary>  Used with the atomic queue to start and stop processing incomming data </summary>
        public bool EndProcessDataThread { get; set; } = false;    

        
        /// <summary>  Informs subscribers that a data acq has started - i.e. first data is being processed. </summary>
        public event EventHandler DataAcquisitionStarted;

        /// <summary>  Informs subscribers that a sample header has been received/processed. </summary>
        public event EventHandler HeaderReceived;

        /// <summary>  Informs subscribers that data is being received/processed. </summary>
        public event EventHandler DataReceived;

        /// <summary>  Informs subscribers that a sample has completed. </summary>
        public event EventHandler EndOfSample;

 
       /// <summary>  Buffer holding the incoming data to be parsed. </summary>
        public RingBuffer RingBuffer { get; set; }   

        /// <summary>
        /// The steps run in stream order, and each is skipped once its flag says it is done. A step
        /// that runs out of bytes ends the pass at that point.
        /// </summary>
        private void StateMachine()
        {
           
            try
            {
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

                ProcessData();
                if (exitParsingIteration) { return; }
            }
            catch (Exception ex)
            {
                logger.Error("Error during data stream parsing");
                logger.Error(ex);
                // The exception is logged here and rethrown so DoProcessData ends the thread and
                // notifies subscribers.
                throw;
            }
        }

        #region ProcessSampleHeader
        private void ProcessSampleHeader()
        {
            if (!SampleDataCollectionInProcess) // starting to recieve data
            {
                // DataAcquisitionStarted fires once per sample, on the first pass that finds any
                // bytes, before the header is complete.
                if (this.RingBuffer.Available > 0)
                {
                    SampleDataCollectionInProcess = true;
                    DataAcquisitionStarted?.Invoke(this, EventArgs.Empty);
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

        private void ProcessHeaderSize()
        {
            // wait for 4 bytes
            if (this.RingBuffer.Available >= 4)
            {
                // read in sample header size
                var buffer = this.RingBuffer.FastRemove(4);
                // BitConverter reads the size in the machine's byte order. The size counts its own
                // 4 bytes, so values below 4 are rejected to keep the later size minus 4 from
                // wrapping around.
                sampleHeaderSize = BitConverter.ToUInt32(buffer, 0);
                if (sampleHeaderSize < 4)
                {
                    throw new Exception("Invalid sample header size");
                }
                sampleHeaderSizeRead = true;
            }
            else
            {
                exitParsingIteration = true;
            }
        }

        private void ProcessHeader()
        {
            // wait for sample header size - 4 bytes
            if (this.RingBuffer.Available >= Convert.ToInt32(sampleHeaderSize - 4))
            {
                var buffer = this.RingBuffer.FastRemove(sampleHeaderSize - 4);
                sample = CreateSampleFromDataBuffer(buffer);

                HeaderReceived?.Invoke(this, new DataAcquisitionEventArgs { Sample = sample });

                // reset state:
                channelHeadersRead = false;
                // Channel and data counters are reset only when a new header arrives, so they stay
                // valid until the next sample begins.
                numberAnalogChannelHeadersReceived = 0;
                numberDigitalChannelHeadersReceived = 0;
                numberOfDataBytesReceived = 0;
                channelHeaderSizeRead = false;
                sampleHeaderRead = true;
            }
            else
            {
                exitParsingIteration = true;
            }
        }

        private Samplev1 CreateSampleFromDataBuffer(byte[] dataBuffer)
        {
            var sample = new Samplev1();
            sample.CreatedWhen = DateTime.Now;
            sample.Id = sample.CreatedWhen.ToString("yyyyMMdd_HHmmss");
            sample.InitFromBuffer(dataBuffer);
            logger.Info("New sample received");
            logger.Info("AnalogChannelCount = " + sample.AnalogChannelCount.ToString());
            return sample;
        }
        #endregion ProcessSampleHeader


        #region ProcessChannelHeaders
        private void ProcessChannelHeaders()
        {
            // Analog headers are all consumed before any digital header, matching the order of the
            // stream.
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

        private void ProcessAnalogChannel()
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
            // wait for 4 bytes
            if (this.RingBuffer.Available >= 4)
            {
                // read in sample header size
                var buffer = this.RingBuffer.FastRemove(4);
                channelHeaderSize = BitConverter.ToUInt32(buffer, 0);
                // A size of 0 marks an empty channel with no body; sizes from 1 to 3 cannot hold
                // their own size field and are rejected.
                if (channelHeaderSize != 0 && channelHeaderSize < 4)
                {
                    throw new Exception("Invalid channel header size");
                }
                channelHeaderSizeRead = true;
            }
            else
            {
                exitParsingIteration = true;
            }
        }

        public void ProcessAnalogChannelHeader()
        {
            // wait for all channel header:
            if (channelHeaderSize == 0)
            {
                // empty channel - add an empty AnalogChannel to the current sample:
                sample.ChannelData[numberAnalogChannelHeadersReceived++].Empty = true;
                channelHeaderSizeRead = false;
            }
            else
            {
                // Waits for the header body, which is the declared size minus the 4 bytes already
                // read.
                if (this.RingBuffer.Available >= channelHeaderSize - 4)
                {
                    var buffer = this.RingBuffer.FastRemove(channelHeaderSize - 4);
                    sample.LoadAnalogChannelHeaderDataFromBuffer(buffer, numberAnalogChannelHeadersReceived++);
                    channelHeaderSizeRead = false;
                }
                else
                {
                    exitParsingIteration = true;
                }
            }
        }

        public void ProcessDigitalChannel()
        {
            if (!channelHeaderSizeRead)
            {
                ProcessDigitalChannelHeaderSize();
            }
            if (exitParsingIteration) { return; }

            if (channelHeaderSizeRead)
            {
                ProcessDigitalChannelHeader();
            }
        }

        public void ProcessDigitalChannelHeaderSize()
        {
            // wait for 4 bytes
            if (this.RingBuffer.Available >= 4)
            {
                // read in sample header size
                var buffer = this.RingBuffer.FastRemove(4);
                channelHeaderSize = BitConverter.ToUInt32(buffer, 0);
                if (channelHeaderSize != 0 && channelHeaderSize < 4)
                {
                    throw new Exception("Invalid channel header size");
                }
                channelHeaderSizeRead = true;
            }
            else
            {
                exitParsingIteration = true;
            }
        }

        public void ProcessDigitalChannelHeader()
        {
            // wait for all channel header:
            if (channelHeaderSize == 0) // empty channel
            {
                // For an empty digital channel, a new DigitalChannel is appended to the first
                // DigitalChannelData group and flagged through the current index. This assumes the
                // list length equals the number of headers parsed so far.
                sample.DigitalChannelData[0].Channels.Add(new DigitalChannel());
                sample.DigitalChannelData[0].Channels[numberDigitalChannelHeadersReceived++].Empty = true;
                channelHeaderSizeRead = false;
            }
            else
            {
                if (this.RingBuffer.Available >= channelHeaderSize - 4)
                {
                    var buffer = this.RingBuffer.FastRemove(channelHeaderSize - 4);
                    sample.LoadDigitalChannelHeaderDataFromBuffer(buffer, numberDigitalChannelHeadersReceived++);
                    channelHeaderSizeRead = false;
                }
                else
                {
                    exitParsingIteration = true;
                }
            }
        }
        #endregion ProcessChannelHeaders

        #region Process Data
        public void ProcessData()
        {
            // Requested is what remains of the sample's data.
            var amountOfDataRequested = sample.DataSizeBytes - numberOfDataBytesReceived;
            var amountOfDataAvailable = this.RingBuffer.Available;

            if (amountOfDataAvailable == 0)
            {
                exitParsingIteration = true;
                return;
            }

            byte[] data;

            // When everything remaining is available it is all taken, and the bytes after it are
            // left for the next sample header.
            if (amountOfDataAvailable >= amountOfDataRequested)
            {
                data = this.RingBuffer.FastRemove(amountOfDataRequested);
            }
            else
            {
                // Otherwise only whole readings are taken: with 30 bytes available and 8-byte
                // readings, 30 / 8 * 8 removes 24 and leaves 6 for later. With fewer bytes than
                // one reading, nothing is removed and the count stays the same.
                UInt32 numberElementsToRemove = Convert.ToUInt32(amountOfDataAvailable) / sample.DataReadingSizeBytes * sample.DataReadingSizeBytes;
                data = this.RingBuffer.FastRemove(numberElementsToRemove);
            }

            int analogReadingNumberLastProcBeforeSync = 0;
            int digitalReadingNumberLastProcBeforeSync = 0;
            sample.LoadChannelDataFromBuffer(data, ref analogReadingNumberLastProcBeforeSync, ref digitalReadingNumberLastProcBeforeSync);
            numberOfDataBytesReceived += Convert.ToUInt32(data.Length);

            DataReceived?.Invoke(this, new DataAcquisitionEventArgs { NumberOfBytesReceived = numberOfDataBytesReceived });

            // Only the sample-level flags are cleared here. The next pass starts by reading a new
            // header size, and ProcessHeader resets the channel state.
            if (numberOfDataBytesReceived >= sample.DataSizeBytes)
            {
                logger.Info("Data Acq Complete");

                SampleDataCollectionInProcess = false;
                sampleHeaderRead = false;
                sampleHeaderSizeRead = false;

                EndOfSample?.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion Process Data

        // event handling of buffer empty communication:
        private AutoResetEvent resetEvent;
        public AutoResetEvent ResetEvent
        {
            set
            {
                resetEvent = value;
            }
            get
            {
                return resetEvent;
            }
        }

        public delegate void ErrorHandling(Exception ex1);
        public ErrorHandling ErrorHandler { get; set; } = null;
        public event EventHandler DataProcessingError;

        public void DoProcessData()
        {
            // Instrumentation start and stop bracket the whole loop, including the exception path.
            Instrumentation.DataProcessingStarted();

            try
            {
                // The flag is cleared on entry so the loop runs until Stop sets it again.
                EndProcessDataThread = false;
                while (true)
                {
                    if (EndProcessDataThread) {break; }

                    ResetEvent.WaitOne();
                    // The extra Reset clears any signal that arrived after WaitOne returned. Bytes
                    // that come with it are still seen, because each pass reads whatever is
                    // available then. One pass stops at the end of a sample, so bytes already
                    // buffered for the next sample wait for the next signal.
                    ResetEvent.Reset();

                    StateMachine();
                }
            }
            catch (Exception ex1)
            {
                logger.Info("Exception in data processing thread");
                logger.Error(ex1);

                string msg = ex1.Message; 
                // Subscribers are notified for every exception except the one with the
                // thread-abort message; in all cases the loop has ended and the thread finishes.
                if (msg != "Thread was being aborted.")
                {
                    logger.Error("Error in data processing thread.");
                    logger.Error(ex1);

                    ErrorHandler?.Invoke(ex1);
                    DataProcessingError?.Invoke(this, EventArgs.Empty);
                }
            }
            Instrumentation.DataProcessingStopped();
        }
    }
}
