/*
 * Builds one thinned-out multisample from several consecutive samples. The first call to
 * ProcessMultipleSamples copies the incoming sample's layout into multiSample with smaller data
 * arrays. Every call then keeps one reading in each DataPointInterval readings. The position
 * counters carry over from call to call, so the spacing continues across sample boundaries.
 */
namespace WeldMonitorCommonClasses.Model
{
    public class MultipleSamples
    {
        // Prer-programmed Multiple sample options
        public uint RemainingSamples
        {
            get
            {
                return NumberSamples - numberSamplesProcessed;
            }
        }
  
        public uint NumberSamples { get; set; } = 5;
        public uint DataPointInterval { get; set; } = 100;
        public uint NextPointToSave { get; set; } = 0;
        public uint MultiSampleDataPointNumber { get; set; } = 0;
        public uint CurrentMultiSampleDataPoint { get; set; } = 0;
        private uint CurrentTotalDataPoints = 0;
        public uint numberSamplesProcessed { get; set; } = 0;
        public Samplev1 multiSample { get; set; }

        /// <summary>
        /// This method reduces the number of data points in the sample.  It does so by taking every nth sample and creating
        /// a new sample the is smaller.
        /// </summary>
        public void ProcessMultipleSamples(Samplev1 sample)
        {
            // A fresh multisample begins only while numberSamplesProcessed is 0. This class only
            // increments it, so it must be set back to 0 through its public setter before the next
            // set of samples.
            if (numberSamplesProcessed == 0)
            {
                // First time Init
                InitializeMultiSample(sample);

                // Resetting the counters after the layout is built restarts the save schedule at
                // the first reading of this sample.
                CurrentTotalDataPoints = 0;
                NextPointToSave = 0;
                CurrentMultiSampleDataPoint = 0;
            }

            // Process Data
            ProcessNewSampleData(sample);

            // Increment number of samples processed
            numberSamplesProcessed++;
        }

        // Go through to create the multisample and initialize for each channel
        private void InitializeMultiSample(Samplev1 sample)
        {
            // The configured values replace the defaults of 5 and 100 for the whole multisample.
            NumberSamples = WeldMonitorStateStatic.WeldMonitorState.NumberOfMultiSamples;
            DataPointInterval = WeldMonitorStateStatic.WeldMonitorState.MultiSampleDataPointInterval;

            multiSample = sample.Copy();
            // Integer division sizes the arrays: 5 samples of 1000 readings at an interval of 100
            // give 5000 / 100 + 1 = 51 readings. An interval of 0 throws DivideByZeroException.
            multiSample.DataReadingsCount = (NumberSamples * sample.DataReadingsCount) / DataPointInterval + 1;
            multiSample.DataSizeBytes = multiSample.DataReadingsCount * multiSample.DataReadingSizeBytes;
            
            foreach (var cd in multiSample.ChannelData)
            {
                if (cd.Channel != null)
                {
                    // Channels of up to 16 bits get ushort arrays and wider ones get uint arrays;
                    // entries with a null Channel get no new array here.
                    if (cd.Channel.DataSizeInBits <= 16)
                    {
                        cd.Data = new ushort[multiSample.DataReadingsCount];
                    }
                    else
                    {
                        cd.Data = new uint[multiSample.DataReadingsCount];
                    }
                }
                // Each kept reading stands for DataPointInterval original readings, so a 10000 Hz
                // rate at interval 100 becomes 100 Hz.
                cd.SampleRateInHz = cd.SampleRateInHz / DataPointInterval;
            }

            if (multiSample.DigitalChannelCount != 0)
            {
                if (multiSample.DigitalChannelData != null)
                {
                    foreach (var dc in multiSample.DigitalChannelData)
                    {
                        if (multiSample.WordBytes <= 2)
                        {
                            dc.Data = new ushort[multiSample.DataReadingsCount];
                        }
                        else
                        {
                            dc.Data = new uint[multiSample.DataReadingsCount];
                        }
                        dc.SampleRateInHz = dc.SampleRateInHz / DataPointInterval;
                    }
                }
            }
        }

        private void ProcessNewSampleData(Samplev1 sample)
        {
            for (int i = 0; i < sample.DataReadingsCount; i++)
            {
                // CurrentTotalDataPoints runs across calls. With interval 100 and 150-reading
                // samples, the first sample keeps its readings 0 and 100, and the second keeps its
                // reading 50, which is total point 200.
                if (CurrentTotalDataPoints == NextPointToSave)
                {
                    for(int j = 0; j < sample.ChannelData.Count; j++)
                    {
                        if (sample.ChannelData[j].Data != null)
                        {
                            multiSample.ChannelData[j].Data[CurrentMultiSampleDataPoint] = sample.ChannelData[j].Data[i];
                        }
                    }
                    // Only the first digital channel's readings are copied.
                    if (sample.DigitalChannelData.Count > 0)
                    {
                        if (sample.DigitalChannelData[0].Data != null)
                        {
                            multiSample.DigitalChannelData[0].Data[CurrentMultiSampleDataPoint] = sample.DigitalChannelData[0].Data[i];
                        }
                    }
                    NextPointToSave = NextPointToSave + DataPointInterval;
                    CurrentMultiSampleDataPoint++;
                }
                CurrentTotalDataPoints++;
            }
        }
    }
}
