/*
 * Merges a batch of consecutive samples into one down-sampled sample, keeping every
 * DataPointInterval-th reading counted across the whole batch rather than within each sample. The
 * first ProcessMultipleSamples call of a batch, when numberSamplesProcessed is 0, reads the batch
 * size and interval from WeldMonitorStateStatic, copies the incoming sample as a template and
 * allocates fresh data arrays. Each call then copies the selected readings into multiSample and
 * advances the counters. CurrentTotalDataPoints, NextPointToSave and CurrentMultiSampleDataPoint
 * carry over from call to call, so samples must be passed in order.
 */
namespace WeldMonitorDataAcquisition.Model
{
    public class MultipleSamples
    {
        /// <summary>
        /// These defaults hold only until the first sample of a batch overwrites them from the
        /// shared state.
        /// </summary>
        public uint NumberSamples { get; set; } = 5;
        public uint DataPointInterval { get; set; } = 100;
        public uint NextPointToSave { get; set; } = 0;
        public uint numberSamplesProcessed { get; set; } = 0;
        public uint MultiSampleDataPointNumber { get; set; } = 0;
        public uint CurrentMultiSampleDataPoint { get; set; } = 0;
        /// <summary>
        /// A running reading index across every sample of the batch, compared with NextPointToSave
        /// to pick readings.
        /// </summary>
        private uint CurrentTotalDataPoints = 0;

        public uint RemainingSamples
        {
            get
            {
                // Unsigned subtraction, for example 5 - 2 = 3, valid only while
                // numberSamplesProcessed does not exceed NumberSamples.
                return NumberSamples - numberSamplesProcessed;
            }
        }
        public WeldMonitorCommonClasses.Model.Samplev1 multiSample { get; set; }

        public void ProcessMultipleSamples(WeldMonitorCommonClasses.Model.Samplev1 sample)
        {
            // This class never sets numberSamplesProcessed back to 0, so a new batch starts only
            // when a caller does.
            if (numberSamplesProcessed == 0)
            {
                InitializeMultiSample(sample);
                CurrentTotalDataPoints = 0;
                NextPointToSave = 0;
                CurrentMultiSampleDataPoint = 0;
            }
            ProcessNewSampleData(sample);
            numberSamplesProcessed++;
        }
        private void InitializeMultiSample(WeldMonitorCommonClasses.Model.Samplev1 sample)
        {
            //Initialize multiple sample variables
            NumberSamples = WeldMonitorStateStatic.WeldMonitorState.NumberOfMultiSamples;
            DataPointInterval = WeldMonitorStateStatic.WeldMonitorState.MultiSampleDataPointInterval;

            //Initialize multisample
            multiSample = sample.Copy();
            // Example: 5 samples of 1000 readings at interval 100 give 5000 / 100 + 1 = 51 slots,
            // and positions 0, 100, …, 4900 fill 50 of them. An interval of 0 makes this division
            // throw.
            multiSample.DataReadingsCount = (NumberSamples * sample.DataReadingsCount) / DataPointInterval + 1;
            multiSample.DataSizeBytes = multiSample.DataReadingsCount * multiSample.DataReadingSizeBytes;

            foreach (var x in multiSample.ChannelData)
            {
                if (x.Channel != null)
                {
                    // Analog channels of up to 16 bits get ushort arrays, and wider ones get uint.
                    if (x.Channel.DataSizeInBits <= 16)

                    {
                        x.Data = new ushort[multiSample.DataReadingsCount];
                    }
                    else
                    {
                        x.Data = new uint[multiSample.DataReadingsCount];
                    }
                }
                // Only one reading in DataPointInterval is kept, so for example 10000 Hz becomes
                // 100 Hz. This runs even for entries with a null Channel.
                x.SampleRateInHz = x.SampleRateInHz / DataPointInterval;
            }

            if (multiSample.DigitalChannelCount > 0)
            {
                if (multiSample.DigitalChannelData != null)
                {
                    foreach (var x in multiSample.DigitalChannelData)
                    {
                        // Digital arrays are sized by WordBytes: up to 2 bytes gives ushort,
                        // otherwise uint.
                        if (multiSample.WordBytes <= 2)
                        {
                            x.Data = new ushort[multiSample.DataReadingsCount];
                        }
                        else
                        {
                            x.Data = new uint[multiSample.DataReadingsCount];
                        }
                        x.SampleRateInHz = x.SampleRateInHz / DataPointInterval;
                    }
                }
            }
        }

        private void ProcessNewSampleData(WeldMonitorCommonClasses.Model.Samplev1 sample)
        {
            for (int i = 0; i < sample.DataReadingsCount; i++)
            {
                // Picks batch positions 0, DataPointInterval, 2·DataPointInterval and so on. With
                // interval 100 and 1000-reading samples, the second sample's readings 0, 100, …,
                // 900 land at batch positions 1000 to 1900.
                if (CurrentTotalDataPoints == NextPointToSave)
                {
                    for (int j = 0; j < sample.ChannelData.Count; j++)
                    {
                        // Channels without data are skipped, so their slot keeps the array
                        // default.
                        if (sample.ChannelData[j].Data != null)
                        {
                            multiSample.ChannelData[j].Data[CurrentMultiSampleDataPoint] =
                                sample.ChannelData[j].Data[i];
                        }
                    }
                    // Only the first digital channel is copied.
                    if (sample.DigitalChannelData.Count > 0)
                    {
                        if (sample.DigitalChannelData[0].Data != null) {
                            multiSample.DigitalChannelData[0].Data[CurrentMultiSampleDataPoint] =
                                 sample.DigitalChannelData[0].Data[i];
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
