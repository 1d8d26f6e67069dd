/*
 * Converts an acquired Samplev1 into one DataVector per channel and hands the list to downstream
 * operations through GetWaveforms. Analog channels are scaled through their channel data, and
 * digital channels are unpacked bit by bit from a shared word stream. Sample must be assigned
 * before DoAction runs. LoadParameters parses device, weld-duration and acquisition settings into
 * DataAcquisitionParameters, which DoActionVisualEditor turns into empty vectors named after the
 * configured probes. Both build paths replace DataVectors, so the list returned is whatever the
 * last of them built, and their errors are logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataAcquisitionLayer.Model;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    public class ReadData : Operation, IWaveformProvider, IVisualEditorDataVectorProvider
    {
        /// <summary>
        /// Source of channel data for DoAction; it is assigned from outside this class, and if it
        /// is null DoAction logs the exception and leaves DataVectors empty.
        /// </summary>
        public Samplev1 Sample { get; set; }
        public string DeviceName { get; set; } = "";
        public string IpAddress { get; set; } = "";
        public string IpPort { get; set; } = "";
        public bool FixedWeldDuration { get; set; } = false;
        public bool WeldDurationFromOperationParameter { get; set; } = false;
        public string WeldDurationParameterId { get; set; } = "";
        public DataAcquisitionParameters DataAcquisitionParameters { get; set; } = null;
        public List<DataVector> DataVectors { get; set; } = new List<DataVector>();
        public ReadData()
        {
        }
        ~ReadData()
        {
        }
        public override void DoAction()
        {
            try
            {
                // The list is filled with placeholders first so each parallel iteration below
                // stores its result at a fixed index instead of adding. Analog channels take
                // indices 0 to AnalogChannelCount-1 and digital channels follow.
                DataVectors = new List<DataVector>();
                for (int i = 0; i < (Sample.AnalogChannelCount + Sample.DigitalChannelCount); i++)
                {
                    DataVectors.Add(new DataVector());
                }

                Parallel.For(0, Sample.AnalogChannelCount, (channelNumber) =>
                {
                    DataVector dv = new DataVector();
                    dv.CreatedWhen = Sample.CreatedWhen;
                    // The analog channel number indexes ChannelData directly, so ChannelData needs
                    // at least AnalogChannelCount entries.
                    ChannelDatav1 cd = Sample.ChannelData[Convert.ToInt32(channelNumber)];
                    dv.ChannelName = "";
                    if (cd.Channel != null)
                    {
                        dv.ChannelName = cd.Channel.Id;
                    }
                    dv.Units = cd.Units;
                    dv.DataRateHz = cd.SampleRateInHz;
                    dv.UserDefinedProperties = new List<WaveformPropertyValue>();
                    // A channel whose Data is null yields a zero-length vector rather than
                    // failing.
                    int len = 0;
                    if (cd.Data != null)
                    {
                        len = cd.Data.Length;
                    }
                    dv.Data = new float[len];
                    // Each iteration writes only its own element, so the samples can be scaled in
                    // parallel.
                    Parallel.For(0, len, (i2) =>
                    {
                        dv.Data[i2] = cd.GetScaledValue(i2);
                    });
                    DataVectors[Convert.ToInt32(channelNumber)] = dv;
                });

                Parallel.For(0, Sample.DigitalChannelCount, (channelNumber) =>
                {
                    // The bit is shifted once per channel up to channelNumber, so bitPosition ends
                    // as 1 << channelNumber: channel 0 tests mask 1 and channel 3 tests mask 8.
                    ushort bitPosition = 1;
                    ushort newBitPosition = 1;
                    for (int i2 = 0; i2 <= channelNumber; i2++)
                    {
                        bitPosition = newBitPosition;
                        newBitPosition = (ushort)(newBitPosition << 1);
                    }
                    DataVector dv = new DataVector();
                    dv.CreatedWhen = Sample.CreatedWhen;
                    // All digital channels share DigitalChannelData[0]. Its Channels list supplies
                    // the name by channel number, and its rate and Data array are common to all of
                    // them, each Data word holding one bit per channel.
                    dv.ChannelName = Sample.DigitalChannelData[0].Channels[Convert.ToInt32(channelNumber)].Id;
                    dv.DataRateHz = Sample.DigitalChannelData[0].SampleRateInHz;
                    dv.UserDefinedProperties = new List<WaveformPropertyValue>();
                    int len = 0;
                    if (Sample.DigitalChannelData[0].Data != null)
                    {
                        len = Sample.DigitalChannelData[0].Data.Length;
                    }
                    dv.Data = new float[len];

                    Parallel.For(0, len, (i2) =>
                    {
                        // A set bit becomes 1.0 and a clear bit becomes 0.0, giving a two-level
                        // waveform.
                        if ((Sample.DigitalChannelData[0].Data[i2] & bitPosition) > 0)
                        {
                            dv.Data[i2] = (float)1.0;
                        }
                        else
                        {
                            dv.Data[i2] = (float)0.0;
                        }
                    });
                    // Digital results go after the analog ones; with 2 analog and 3 digital
                    // channels, digital channel 1 lands at index 3 of 5.
                    DataVectors[Convert.ToInt32(channelNumber + Sample.AnalogChannelCount)] = dv;
                });
                // The channel counts are logged only when more than four vectors were built.
                if (DataVectors.Count > 4)
                {
                    logger.Info("In ReadData, DataVectors.Count = " + DataVectors.Count.ToString());
                    logger.Info("In ReadData, Sample.AnalogChannelCount = " + Sample.AnalogChannelCount.ToString());
                    logger.Info("In ReadData,  Sample.DigitalChannelCount = " + Sample.DigitalChannelCount.ToString());
                }
            }
            catch (Exception e)
            {
                // An exception inside a parallel loop arrives here as an AggregateException, and
                // any slots not yet written keep their placeholder vectors.
                logger.Error(e);
            }
        }
        /// <summary>
        /// Builds one empty, untimestamped vector per configured channel id at the configured data
        /// rate, without reading any acquisition data.
        /// </summary>
        public void DoActionVisualEditor()
        {
            try
            {
                DataVectors = new List<DataVector>();
                Parallel.ForEach(DataAcquisitionParameters.ChannelIds, (cd) =>
                {
                    DataVector dv = new DataVector();
                    // A new Guid is drawn on every call, so repeated calls give the vectors
                    // different DbGuids.
                    dv.DbGuid = Guid.NewGuid();
                    dv.CreatedWhen = null;
                    dv.ChannelName = cd;
                    dv.Units = "";
                    dv.DataRateHz = Convert.ToSingle(DataAcquisitionParameters.DataRate);
                    dv.Data = new float[0];
                    dv.UserDefinedProperties = new List<WaveformPropertyValue>();
                    // List.Add is not safe for concurrent callers, hence the lock. The resulting
                    // order can differ from the order of ChannelIds.
                    lock (DataVectors)
                    {
                        DataVectors.Add(dv);
                    }
                });
            }
            catch (Exception e)
            {
                // If DataAcquisitionParameters is null, as after a failed LoadParameters, the
                // exception is logged and DataVectors stays empty.
                logger.Error(e);
            }
        }
        /// <summary>
        /// Runs the operation on first request. If no task exists yet, Action() is started, and the
        /// wait that follows depends on that call leaving a task in CalculationTask.
        /// </summary>
        public List<DataVector> GetWaveforms()
        {
            if (!HasRun)
            {
                if (CalculationTask == null)
                {
                    Action();
                }
                CalculationTask.Wait();
            }
            return DataVectors;
        }

        public List<DataVector> GetDataVectorsForVisualEditor()
        {
            // Rebuilds the editor vectors on each call, replacing any vectors DoAction produced.
            DoActionVisualEditor();
            return DataVectors;
        }

        /// <summary>
        /// Reads no upstream operations; its data comes from Sample.
        /// </summary>
        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
        }
        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            try
            {
                if (parameters.ContainsKey("Device"))
                {
                    DeviceName = parameters["Device"];
                }
                if (parameters.ContainsKey("IpAddress"))
                {
                    IpAddress = parameters["IpAddress"];
                }
                if (parameters.ContainsKey("IpPort"))
                {
                    IpPort = parameters["IpPort"];
                }
                if (parameters.ContainsKey("WeldDurationParameterId"))
                {
                    WeldDurationParameterId = parameters["WeldDurationParameterId"];
                }
                if (parameters.ContainsKey("FixedWeldDuration"))
                {
                    bool x;
                    // A value that fails to parse leaves the flag false.
                    Boolean.TryParse(parameters["FixedWeldDuration"], out x);
                    FixedWeldDuration = x;
                }

                if (parameters.ContainsKey("WeldDurationFromInterface"))
                {
                    bool x;
                    Boolean.TryParse(parameters["WeldDurationFromInterface"], out x);
                    WeldDurationFromOperationParameter = x;
                }


                // This key and WeldDurationFromInterface set the same flag, so when both are
                // present this later one wins.
                if (parameters.ContainsKey("WeldDurationFromOperationParameter"))
                {
                    bool x;
                    Boolean.TryParse(parameters["WeldDurationFromOperationParameter"], out x);
                    WeldDurationFromOperationParameter = x;
                }

                // If neither duration source is chosen, the fixed duration becomes the default.
                if (FixedWeldDuration == false && WeldDurationFromOperationParameter == false)
                {
                    FixedWeldDuration = true;
                }

                DataAcquisitionParameters = new DataAcquisitionParameters();

                float d;
                // WeldDuration, DataRate, TriggerType and ProbeNames are required. A missing key
                // throws KeyNotFoundException, which is caught below, and a value that does not
                // parse becomes 0.
                float.TryParse(parameters["WeldDuration"], out d);
                DataAcquisitionParameters.Duration = d;
                float.TryParse(parameters["DataRate"], out d);
                DataAcquisitionParameters.DataRate = d;
                DataAcquisitionParameters.TriggerType = parameters["TriggerType"];
                DataAcquisitionParameters.ChannelIds = new List<string>();

                string csvNames = parameters["ProbeNames"];

                // For example, "a|b" gives two channel ids and an empty string gives none. Empty
                // segments such as the middle of "a||b" are kept as empty ids.
                if (csvNames.Length > 0)
                {
                    List<string> separateNames = csvNames.Split('|').ToList();
                    foreach (string s2 in separateNames)
                    {
                        DataAcquisitionParameters.ChannelIds.Add(s2);
                    }
                }

            }
            catch (Exception e)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Parameter error.");
                logger.Error(e);
                // A null value marks a failed load, and DoActionVisualEditor then logs instead of
                // building vectors.
                DataAcquisitionParameters = null;
            }
        }
    }
}
