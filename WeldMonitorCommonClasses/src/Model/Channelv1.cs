using System;
using System.Globalization;
using System.Text;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// Analog channel header of the device's sample stream. The buffer handed in starts after
    /// the 4-byte header size: flags (1 byte, bit 0 = unsigned), data width in bits (1 byte,
    /// 0 means 16), 2 pad bytes, units (4 ASCII bytes), scale and offset (18 ASCII bytes each),
    /// source name size (UInt32), then the source name.
    /// </summary>
    public class Channelv1 : Channelv2
    {
        public byte Flags { get; set; }
        public bool Unsigned { get; set; }
        public int DataSizeInBits { get; set; } = 16;
        public string Units { get; set; } = "";
        public double Scale { get; set; } = 1;
        public double Offset { get; set; }

        public void LoadAnalogChannelHeaderDataFromBuffer(byte[] buffer)
        {
            Flags = buffer[0];
            Unsigned = (Flags & 1) != 0;
            DataSizeInBits = buffer[1] == 0 ? 16 : buffer[1];
            Units = ReadText(buffer, 4, 4);
            double value;
            Scale = double.TryParse(ReadText(buffer, 8, 18), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 1;
            Offset = double.TryParse(ReadText(buffer, 26, 18), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
            Id = ReadText(buffer, 48, (int)BitConverter.ToUInt32(buffer, 44));
        }

        public Channelv1 Copy()
        {
            return (Channelv1)MemberwiseClone();
        }

        /// <summary>
        /// ASCII text of at most length bytes, ending at the first NUL or the buffer end.
        /// </summary>
        internal static string ReadText(byte[] buffer, int offset, int length)
        {
            int end = Math.Min(offset + length, buffer.Length);
            int n = 0;
            while (offset + n < end && buffer[offset + n] != 0)
            {
                n++;
            }
            return n > 0 ? Encoding.ASCII.GetString(buffer, offset, n) : "";
        }
    }
}
