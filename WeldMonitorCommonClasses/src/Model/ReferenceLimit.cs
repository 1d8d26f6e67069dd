/*
 * Holds one channel's upper and lower process-limit curves, along with the selection, segment
 * size, offset and fraction settings for each limit. LoadFromDataVectors looks up the channel from
 * the first vector's channel guid. It then turns each vector's samples into an x/y series where x
 * is elapsed time, and marks both limits selected. The curves and the colour are excluded from XML
 * serialization; the guids, names and scalar settings are plain read/write properties.
 */
using System;
using System.Windows.Media;
using System.Collections.Generic;
using SciChart.Charting.Model.DataSeries;
using System.Xml.Serialization;
using WeldMonitorCommonClasses.Model.DataAccess;

namespace WeldMonitorCommonClasses.Model
{
    public class ReferenceLimit
    {
        public Guid DbGuid { get; set; } = Guid.Empty;
        public Channelv2 Channel { get; set; }
        public string ChannelName { get; set; }

        [XmlIgnore]
        public Color Color { get; } = Colors.Lime;
        
        [XmlIgnore]
        public XyDataSeries<float, float> UpperProcessLimit { get; set; }

        [XmlIgnore]
        public XyDataSeries<float, float> LowerProcessLimit { get; set; }

        public bool UpperLimitSelected { get; set; }
        public int UpperLimitSegmentSize { get; set; }
        public double UpperLimitOffset { get; set; }
        public double UpperLimitFraction { get; set; }

        public bool LowerLimitSelected { get; set; }
        public int LowerLimitSegmentSize { get; set; }
        public double LowerLimitOffset { get; set; }
        public double LowerLimitFraction { get; set; }
        public bool HasBeenEdited { get; set; }


        public float Filter { get; set; } = 100000;

        // Default constructor needed for XML serialization
        public ReferenceLimit()
        { }

        /// <summary>
        /// Needs at least two vectors: index 0 supplies the upper curve and index 1 the lower, and
        /// any later entries are ignored. Both series are replaced with new ones on each call.
        /// </summary>
        public void LoadFromDataVectors(List<DataVector> dataVectors)
        {
            DataAccessor dba = new DataAccessor();
            Channelv1 channelv1 = dba.GetChannel(dataVectors[0].ChannelGuid);
            Channel = new Channelv2();
            Channel.DbGuid = dataVectors[0].ChannelGuid;
            Channel.Id = channelv1.Id;
            // Both the name and the Id come from the looked-up channel record; only the guid is
            // taken from the vector.
            ChannelName = channelv1.Id;

            UpperProcessLimit = new SciChart.Charting.Model.DataSeries.XyDataSeries<float, float>();
            for (int i = 0; i < dataVectors[0].Data.Length; i++)
            {
                // Sample index divided by the sample rate gives seconds, e.g. sample 250 at 1000
                // Hz gives x = 0.25. Each curve uses its own vector's rate and length, so the two
                // can differ.
                UpperProcessLimit.XValues.Add(Convert.ToSingle(i) / dataVectors[0].DataRateHz);
                UpperProcessLimit.YValues.Add(dataVectors[0].Data[i]);
            }
            LowerProcessLimit = new SciChart.Charting.Model.DataSeries.XyDataSeries<float, float>();
            for (int i = 0; i < dataVectors[1].Data.Length; i++)
            {
                LowerProcessLimit.XValues.Add(Convert.ToSingle(i) / dataVectors[1].DataRateHz);
                LowerProcessLimit.YValues.Add(dataVectors[1].Data[i]);
            }

            // Only the selection flags are set here; segment sizes, offsets and fractions keep
            // their current values.
            UpperLimitSelected = true;
            LowerLimitSelected = true;
        }

    }

}
