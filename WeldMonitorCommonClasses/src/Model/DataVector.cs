using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// One waveform: float samples taken at DataRateHz, with the header columns of the Waveform
    /// table and its user-defined property values.
    /// </summary>
    public class DataVector
    {
        public Guid DbGuid { get; set; }
        public string Id { get; set; }
        public string Description { get; set; }
        public DateTime? CreatedWhen { get; set; }
        public long CreatedWhenInt { get; set; }
        public float DataRateHz { get; set; }
        public string Units { get; set; }
        public string ChannelName { get; set; }
        public Guid ChannelGuid { get; set; }
        /// <summary>
        /// Position of the row in the list it was read into.
        /// </summary>
        public int RowId { get; set; }
        public float[] Data { get; set; }
        public List<WaveformPropertyValue> UserDefinedProperties { get; set; }

        // Display name and colour set by the WaveformInfo operation.
        public string Name { get; set; }
        public bool UseDefaultColor { get; set; } = true;
        public Color Color { get; set; }

        /// <summary>
        /// The copy has its own sample array and property list; the property values themselves are
        /// shared.
        /// </summary>
        public DataVector Copy()
        {
            DataVector dv = (DataVector)MemberwiseClone();
            if (Data != null)
            {
                dv.Data = (float[])Data.Clone();
            }
            if (UserDefinedProperties != null)
            {
                dv.UserDefinedProperties = new List<WaveformPropertyValue>(UserDefinedProperties);
            }
            return dv;
        }

        /// <summary>
        /// Same as Copy: the editor preview works on a copy so the provider's vectors stay as
        /// they are.
        /// </summary>
        public DataVector CopyForVisualEditor()
        {
            return Copy();
        }

        /// <summary>
        /// Reverse of the Waveform.Data blob written by DataAccessor.AddWaveform: one float per
        /// four bytes, machine byte order.
        /// </summary>
        public void LoadDataVectorDataFromDbData(byte[] bytes)
        {
            Data = new float[bytes.Length / sizeof(float)];
            Buffer.BlockCopy(bytes, 0, Data, 0, Data.Length * sizeof(float));
        }
    }
}
