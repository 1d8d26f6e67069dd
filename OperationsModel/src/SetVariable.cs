/*
 * Turns a multi-channel Samplev1 into DataVector waveforms: first one per analog channel, then one
 * per digital bit. GetWaveforms runs the calculation if it has not run, waits, and returns them.
 * GetDataVectorsForVisualEditor instead rebuilds DataVectors as empty placeholders, one per
 * configured channel id. LoadParameters fills the device settings, weld-duration flags and
 * acquisition parameters. Sample is not set by SetInputs, so it must be assigned before DoAction
 * runs.
 */
using DataAcquisitionLayer.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WeldMonitorCommonClasses.Model;
using System.Windows;

namespace Operations.Model
{
    /// <summary>
    /// This synthesizes waveforms from the sample.
    /// SetVariable operation takes a multi-channel sample.
    /// The outputs are waveforms named by channel.
    /// </summary>
    public class SetVariable : Operation, IWaveformProvider, IVisualEditorDataVectorProvider
    {
        /// <summary>
        /// Assigned from outside this class. DoAction reads channel counts, channel data and the
        /// timestamp from it.
        /// </summary>
        public Samplev1 Sample { get; set; }

        public string DeviceName { get; set; } = "";

        public string IpAddress { get; set; } = "";

        public string IpPort { get; set; } = "";

        public bool FixedWeldDuration { get; set; } = false;

        public bool WeldDurationFromOperationParameter { get; set; } = false;

        public string WeldDurationParameterId { get; set; } = "";

        /// <summary>
        /// Replaced with null if LoadParameters hits any exception.
        /// </summary>
        public DataAcquisitionParameters DataAcquisitionParameters { get; set; } = new DataAcquisitionParameters();

        /// <summary>
        /// Both DoAction variants replace this list, and both getters return it directly.
        /// </summary>
        public List<DataVector> DataVectors { get; set; } = new List<DataVector>();

        public override void DoAction()
        {
            try
            {
                // Create data vectors for each analog and digital channel.
                DataVectors = new List<DataVector>();
                // Pre-filling lets the parallel loops write by index instead of calling Add.
                // Analog vectors take indexes 0 to AnalogChannelCount-1, and digital vectors
                // follow.
                for (int i = 0; i < Sample.AnalogChannelCount + Sample.DigitalChannelCount; i++)
                {
                    DataVectors.Add(new DataVector());
                }

                // Analog
                Parallel.For(0, Sample.AnalogChannelCount, channelNumber =>
                {
                    // Create a data vector.
                    var dv = new DataVector();
                    dv.CreatedWhen = Sample.CreatedWhen;

                    // Get the channel data.
                    var cd = Sample.ChannelData[Convert.ToInt32(channelNumber)];

                    // Populate the data vector.
                    dv.ChannelName = "";
                    // The name stays empty when the channel is null. A channel that is not a
                    // Channelv2 makes the cast throw.
                    if (cd.Channel != null) dv.ChannelName = ((Channelv2)cd.Channel).Id;
                    dv.Units = cd.Units;
                    dv.DataRateHz = cd.SampleRateInHz;
                    dv.UserDefinedProperties = new List<WaveformPropertyValue>();
                    int upperBound = 0;
                    // Null data gives a zero-length vector rather than an exception.
                    if (cd.Data != null)
                    {
                        upperBound = cd.Data.Length;
                    }
                    dv.Data = new float[upperBound];
                    
                    Parallel.For(0, upperBound, i2 =>
                    {
                        // Each sample is scaled on its own, so the writes to distinct indexes can
                        // run in parallel.
                        dv.Data[i2] = cd.GetScaledValue(i2);
                    });

                    // Store the data vector.
                    DataVectors[Convert.ToInt32(channelNumber)] = dv;
                });

                // Digital
                Parallel.For(0, Sample.DigitalChannelCount, channelNumber =>
                {
                    // Find the bit we are working with.
                    ushort bitPosition = 1;
                    ushort runningValue = 1;
                    // Leaves bitPosition equal to 1 shifted left by channelNumber. For channel 2
                    // it goes 1, 2, 4, giving mask 4. Channels 0 to 15 fit the ushort.
                    for (int i = 0; i <= channelNumber; i++)
                    {
                        bitPosition = runningValue;
                        runningValue <<= 1;
                    }

                    var dv = new DataVector();
                    dv.CreatedWhen = Sample.CreatedWhen;
                    // Every digital channel reads from DigitalChannelData[0], picking its channel
                    // by index.
                    dv.ChannelName = ((Channelv2)Sample.DigitalChannelData[0].Channels[Convert.ToInt32(channelNumber)]).Id;
                    dv.DataRateHz = Sample.DigitalChannelData[0].SampleRateInHz;
                    dv.UserDefinedProperties = new List<WaveformPropertyValue>();
                    int upperBound = 0;
                    if (Sample.DigitalChannelData[0].Data != null)
                    {
                        upperBound = Sample.DigitalChannelData[0].Data.Length;
                    }
                    dv.Data = new float[upperBound];
                    Parallel.For(0, upperBound, i2 =>
                    {
                        // Apply mask to lowest word and assign result to double place representation.
                        dv.Data[i2] = (Sample.DigitalChannelData[0].Data[i2] & bitPosition) > 0 ? 1f : 0f;
                    });

                    // Store the data vector.
                    DataVectors[Convert.ToInt32(channelNumber + Sample.AnalogChannelCount)] = dv;
                });
            }
            catch (Exception ex)
            {
                // Errors are only logged here. Any vectors not yet replaced stay as empty
                // placeholders.
                logger.Error(ex);
            }
        }

        public void DoActionVisualEditor()
        {
            try
            {
                DataVectors = new List<DataVector>();
                // Iterations run in parallel, so the list order is not fixed, and the lock keeps
                // List.Add from being called concurrently. A null DataAcquisitionParameters throws
                // here and is logged, leaving the list empty.
                Parallel.ForEach(DataAcquisitionParameters.ChannelIds, cd =>
                {
                    // Create a data vector.
                    var dv = new DataVector();
                    // A fresh Guid on every call, so repeated rebuilds produce different ids.
                    dv.DbGuid = Guid.NewGuid();
                    dv.CreatedWhen = null;

                    // Populate the data vector.
                    dv.ChannelName = cd;
                    dv.Units = "";
                    dv.DataRateHz = Convert.ToSingle(DataAcquisitionParameters.DataRate);
                    // Placeholders carry no samples, only the channel name and rate.
                    dv.Data = new float[0];
                    dv.UserDefinedProperties = new List<WaveformPropertyValue>();
                    lock (DataVectors)
                    {
                        DataVectors.Add(dv);
                    }
                });
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// This is a method of the IWaveformProvider interface.
        /// </summary>
        public List<DataVector> GetWaveforms()
        {
            if (!HasRun)
            {
                // Runs the operation once if no task exists, then waits for it to finish.
                if (CalculationTask == null) Action();
                CalculationTask.Wait();
            }
            return DataVectors;
        }

        /// <summary>
        /// This is a method of the IVisualEditorDataVectorProvider interface. This is used for the VisualEditor. 
        /// </summary>
        public List<DataVector> GetDataVectorsForVisualEditor()
        {
            // Rebuilds on every call, replacing any waveforms that DoAction produced.
            DoActionVisualEditor();
            return DataVectors;
        }

        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            // Nothing to do here.
        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            try
            {
                // These keys are optional. Absent ones keep their defaults.
                if (parameters.ContainsKey("Device")) DeviceName = parameters["Device"];
                if (parameters.ContainsKey("IpAddress")) IpAddress = parameters["IpAddress"];
                if (parameters.ContainsKey("IpPort")) IpPort = parameters["IpPort"];
                if (parameters.ContainsKey("WeldDurationParameterId")) WeldDurationParameterId = parameters["WeldDurationParameterId"];
                if (parameters.ContainsKey("FixedWeldDuration"))
                {
                    bool result;
                    // Text that does not parse as a bool sets the flag to false.
                    bool.TryParse(parameters["FixedWeldDuration"],out result);
                    FixedWeldDuration = result;
                }

                if (parameters.ContainsKey("WeldDurationFromInterface"))
                {
                    bool result2;
                    bool.TryParse(parameters["WeldDurationFromInterface"], out result2);
                    WeldDurationFromOperationParameter = result2;
                }
                // Both keys set the same property. If both are present, this one wins because it
                // is applied last.
                if (parameters.ContainsKey("WeldDurationFromOperationParameter"))
                {
                    bool result3;
                    bool.TryParse(parameters["WeldDurationFromOperationParameter"], out result3);
                    WeldDurationFromOperationParameter = result3;
                }

                float tempfloat;
                // WeldDuration, DataRate, TriggerType and ProbeNames are required: a missing key
                // throws into the catch. A number that does not parse becomes 0.
                float.TryParse(parameters["WeldDuration"], out tempfloat);
                DataAcquisitionParameters.Duration = (double)tempfloat;

                float.TryParse(parameters["DataRate"], out tempfloat);
                DataAcquisitionParameters.DataRate = (double)tempfloat;
                DataAcquisitionParameters.TriggerType = parameters["TriggerType"];
                DataAcquisitionParameters.ChannelIds = new List<string>();
                string probeString = parameters["ProbeNames"];
                if (probeString.Length > 0)
                {
                    // For example, "P1|P2" gives the ids P1 and P2, while "P1||P2" adds an empty
                    // id between them.
                    List<string> probeList = probeString.Split('|').ToList();
                    foreach (string probeName in probeList)
                    {
                        DataAcquisitionParameters.ChannelIds.Add(probeName);
                    }
                }
            }
            catch (Exception ex)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Parameter error.");
                logger.Error(ex);
                // Properties set before the exception keep their new values.
                DataAcquisitionParameters = null;
                
            }
        }

    }
}
