/*
 * Converts an acquired sample into one float data vector per channel, analog channels first and
 * digital channels after them. Consumers pull the vectors through GetWaveforms, which starts and
 * waits for the calculation on first use. LoadParameters fills the acquisition settings, DoAction
 * needs Sample set beforehand, and DoActionVisualEditor builds empty vectors from the configured
 * channel ids.
 */
namespace Operations.Model
{
	using DataAcquisitionLayer.Model;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using WeldMonitorCommonClasses.Model;

	public class GetDataExtended : Operation, IWaveformProvider, IVisualEditorDataVectorProvider
	{
		public string DeviceName { get; set; } = "";

		public string IpAddress { get; set; } = "";

		public string IpPort { get; set; } = "";

		public DataAcquisitionParameters DataAcquisitionParameters { get; set; } = null;

		public Samplev1 Sample { get; set; } 

		public List<DataVector> DataVectors { get; set; } = new List<DataVector>();

		public uint NumberOfSamples { get; set; } = 1;

		public uint DataPointInterval { get; set; } = 1;

		public override void DoAction()
		{
			try
			{
				DataVectors = new List<DataVector>();
				// Every slot gets a placeholder first so the parallel workers below can assign
				// results by index; assigning into an empty list would throw.
				for (int i = 0; i < Sample.AnalogChannelCount + Sample.DigitalChannelCount; i++)
				{
					DataVectors.Add(new DataVector());
				}

				Parallel.For(0, Sample.AnalogChannelCount, channelNumber =>
				{
					DataVector dv = new DataVector();
					dv.CreatedWhen = Sample.CreatedWhen;
					ChannelDatav1 cd = Sample.ChannelData[Convert.ToInt32(channelNumber)];
					dv.ChannelName = "";
					if (cd.Channel != null)
					{
						dv.ChannelName = cd.Channel.Id;
					}
					dv.Units = cd.Units;
					dv.DataRateHz = cd.SampleRateInHz;
					dv.UserDefinedProperties = new List<WaveformPropertyValue>();

					int count = 0;

					if (cd.Data != null)
					{
						count = cd.Data.Length;
					}

					dv.Data = new float[count];
					Parallel.For(0, count, i2 =>
					{
						dv.Data[i2] = cd.GetScaledValue(i2);
					});
					DataVectors[Convert.ToInt32(channelNumber)] = dv;
				});

				Parallel.For(0, Sample.DigitalChannelCount,
					channelNumber =>
					{
						// The loop leaves bitPosition equal to 1 shifted left by channelNumber, so
						// channel 0 gives 1 and channel 2 gives 4. Because bit is a ushort,
						// channel 16 and above get a mask of 0 and read as all zeros.
						ushort bitPosition = 1;
						ushort bit = 1;
						for (int i = 0; i <= channelNumber; i++)
						{
							bitPosition = bit;
							bit <<= 1;
						}

						DataVector dv = new DataVector();
						dv.CreatedWhen = Sample.CreatedWhen;
						// Every digital channel reads the same packed words from
						// DigitalChannelData[0], and each takes its own bit; the result is stored
						// after the analog vectors.
						dv.ChannelName = Sample.DigitalChannelData[0].Channels[Convert.ToInt32(channelNumber)].Id;
						dv.DataRateHz = Sample.DigitalChannelData[0].SampleRateInHz;
						dv.UserDefinedProperties = new List<WaveformPropertyValue>();

						int count = 0;

						if (Sample.DigitalChannelData[0].Data != null)
						{
							count = Sample.DigitalChannelData[0].Data.Length;
						}

						dv.Data = new float[count];
						Parallel.For(0, count,
							i2 =>
							{
								if ((Sample.DigitalChannelData[0].Data[i2] & bitPosition) > 0)
								{
									dv.Data[i2] = 1;
								}
								else
								{
									dv.Data[i2] = 0;
								}
							}
						);
						DataVectors[Convert.ToInt32(channelNumber + Sample.AnalogChannelCount)] = dv;
					});
			}
			catch (Exception ex)
			{
				// Exceptions from the parallel loops arrive here wrapped and are only logged, so
				// any slot not yet replaced keeps its empty placeholder.
				logger.Error(ex);
			}
		}


		public void DoActionVisualEditor()
		{
			try
			{
				DataVectors = new List<DataVector>();
				List<DataVector> dataVectors = DataVectors;
				Parallel.ForEach(DataAcquisitionParameters.ChannelIds, cd =>
				{
					DataVector dv = new DataVector() { 
						DbGuid = Guid.NewGuid(),
						CreatedWhen = null,
						ChannelName = cd,
						Units = "",
						DataRateHz = Convert.ToSingle(DataAcquisitionParameters.DataRate),
						Data = new float[0],
						UserDefinedProperties = new List<WaveformPropertyValue>()
						};
					// Add is called from parallel workers, so the list is locked. The vectors end
					// up in completion order rather than ChannelIds order, each with no data and a
					// fresh DbGuid.
					lock (dataVectors)
					{
						dataVectors.Add(dv);
					}
				});
			}
			catch (Exception ex)
			{
				logger.Error(ex);
			}
		}

		public List<DataVector> GetWaveforms()
		{
			// Before a run has completed, Action is called only when no calculation task exists,
			// and the call then blocks on CalculationTask; once HasRun is true, the stored vectors
			// are returned directly.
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
			// Each call rebuilds the list, replacing any vectors that DoAction produced.
			DoActionVisualEditor();
			return DataVectors;
		}

		public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
		{

		}

		public override void LoadParameters(Dictionary<string, string> parameters)
		{
			try
			{
				// Device, IpAddress, IpPort, NumberOfSamples and DataPointInterval are optional.
				// WeldDuration, DataRate, TriggerType and ProbeNames are indexed directly, so a
				// missing one throws, and the catch then reports it and sets
				// DataAcquisitionParameters to null.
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

				DataAcquisitionParameters = new DataAcquisitionParameters();

				float valueFloat;
				// A value that fails to parse becomes 0 instead of raising an error.
				float.TryParse(parameters["WeldDuration"], out valueFloat);
				DataAcquisitionParameters.Duration = valueFloat;
				float.TryParse(parameters["DataRate"], out valueFloat);
				DataAcquisitionParameters.DataRate = valueFloat;
				DataAcquisitionParameters.TriggerType = parameters["TriggerType"];
				DataAcquisitionParameters.ChannelIds = new List<string>();
				string cidString = parameters["ProbeNames"];

				// The split is on '|': "A|B" gives two channel ids, an empty string gives none,
				// and "A||B" gives an empty id between them.
				if (cidString.Length > 0)
				{
					List<string> cids = cidString.Split('|').ToList();

					foreach (string s in cids)
					{
						DataAcquisitionParameters.ChannelIds.Add(s);
					}
				}
				if (parameters.ContainsKey("NumberOfSamples"))
				{
					// An unparsable value keeps the current setting, which is 1 by default.
					if (uint.TryParse(parameters["NumberOfSamples"], out uint v))
					{
						NumberOfSamples = v;
					}
				}
				if (parameters.ContainsKey("DataPointInterval"))
				{
					if (uint.TryParse(parameters["DataPointInterval"], out uint v))
					{
						DataPointInterval = v;
					}
				}
			}
			catch (Exception ex)
			{
				ProcessMessage("Error from " + GetType().Name + ".  Parameter error.");
				logger.Error(ex);
				DataAcquisitionParameters = null;
			}
		}
	}
}
