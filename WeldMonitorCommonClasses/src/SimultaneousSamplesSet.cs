using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace WeldMonitorCommonClasses
{
    /// <summary>
    /// One recording: the channels taken at the same time, one SamplesContainer each, with the
    /// set's header as stored in the SampleSet table (DBModel) or read from a .sss or text file.
    /// </summary>
    public class SimultaneousSamplesSet : ISimultaneousSamplesSet
    {
        public int DBId { get; set; }
        public string Version { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Source { get; set; }
        public string Comment { get; set; }
        public int NChannels { get; set; }
        public double MaxValue { get; set; }
        public DateTime CreationTime { get; set; }
        public uint AnalogDataType { get; set; }
        public string ItemNumber { get; set; }
        public string SerialNumber { get; set; }
        public string WeldmentNumber { get; set; }
        public NamedFilterSet ViewFilter { get; set; }
        public Guid SampleSetGUID { get; set; }
        public int SampleRateInHz { get; set; }
        public int SamplesCount { get; set; }
        public ObservableCollection<string> ChannelNames { get; set; }
        public List<SamplesContainer> ListOfSamples { get; set; } = new List<SamplesContainer>();

        /// <summary>
        /// Why the last DeSerializeObject failed; empty after a success.
        /// </summary>
        public string ErrorMessage { get; set; } = "";

        /// <summary>
        /// Fills this set from the bytes of a binary .sss file, laid out as BinaryWriter writes
        /// it (strings length-prefixed, numbers little-endian): Version, Name, Description, Source,
        /// Comment, ItemNumber, SerialNumber, WeldmentNumber, ViewFilter (NamedFilterSet text),
        /// SampleSetGUID (16 bytes), CreationTime (DateTime.ToBinary), AnalogDataType (uint),
        /// MaxValue (double), SampleRateInHz (int), NChannels (int); then per channel Name,
        /// Description, Units, Provenance, Scale, Offset (double), SampleRateInHz (int),
        /// SampleType (uint, SampleDataType), NSamples (int) and the NSamples values (UInt16 or
        /// double). Returns false with ErrorMessage set when the bytes end early or a channel has
        /// another sample type.
        /// </summary>
        public bool DeSerializeObject(byte[] bytes)
        {
            ErrorMessage = "";
            try
            {
                using (var reader = new BinaryReader(new MemoryStream(bytes)))
                {
                    Version = reader.ReadString();
                    Name = reader.ReadString();
                    Description = reader.ReadString();
                    Source = reader.ReadString();
                    Comment = reader.ReadString();
                    ItemNumber = reader.ReadString();
                    SerialNumber = reader.ReadString();
                    WeldmentNumber = reader.ReadString();
                    ViewFilter = NamedFilterSet.DeSerializeFromStringStatic(reader.ReadString());
                    SampleSetGUID = new Guid(reader.ReadBytes(16));
                    CreationTime = DateTime.FromBinary(reader.ReadInt64());
                    AnalogDataType = reader.ReadUInt32();
                    MaxValue = reader.ReadDouble();
                    SampleRateInHz = reader.ReadInt32();
                    NChannels = reader.ReadInt32();

                    ListOfSamples = new List<SamplesContainer>();
                    for (int k = 0; k < NChannels; k++)
                    {
                        var samples = new SamplesContainer();
                        samples.Init();
                        samples.Name = reader.ReadString();
                        samples.Description = reader.ReadString();
                        samples.Units = reader.ReadString();
                        samples.Provenance = reader.ReadString();
                        samples.Scale = reader.ReadDouble();
                        samples.Offset = reader.ReadDouble();
                        samples.SampleRateInHz = reader.ReadInt32();
                        samples.SampleType = reader.ReadUInt32();
                        samples.NSamples = reader.ReadInt32();
                        if (samples.SampleType == SampleDataType.UINT16)
                        {
                            samples.SamplesUInt16 = new ushort[samples.NSamples];
                            for (int i = 0; i < samples.NSamples; i++)
                                samples.SamplesUInt16[i] = reader.ReadUInt16();
                        }
                        else if (samples.SampleType == SampleDataType.YDOUBLE)
                        {
                            samples.SamplesDouble = new double[samples.NSamples];
                            for (int i = 0; i < samples.NSamples; i++)
                                samples.SamplesDouble[i] = reader.ReadDouble();
                        }
                        else
                        {
                            ErrorMessage = "Channel " + samples.Name + ": unsupported sample type " + samples.SampleType + ".";
                            return false;
                        }
                        samples.CreationTime = CreationTime;
                        samples.DurationInSeconds = samples.GetDurationInSeconds();
                        samples.GUID = Guid.NewGuid();
                        ListOfSamples.Add(samples);
                    }
                }
            }
            catch (EndOfStreamException)
            {
                ErrorMessage = "The sample set file ends early.";
                return false;
            }

            ChannelNames = new ObservableCollection<string>(ListOfSamples.Select(s => s.Name));
            SamplesCount = ListOfSamples.Count > 0 ? ListOfSamples[0].NSamples : 0;
            return true;
        }
    }
}
