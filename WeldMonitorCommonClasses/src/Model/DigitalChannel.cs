using System;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// Digital channel header of the device's sample stream; each digital channel is one bit of
    /// the shared data word. The buffer handed in starts after the 4-byte header size: invert
    /// (UInt32), source name size (UInt32), then the source name.
    /// </summary>
    public class DigitalChannel : Channelv2
    {
        public bool Invert { get; set; }
        /// <summary>
        /// Set for a channel whose header size was 0.
        /// </summary>
        public bool Empty { get; set; } = false;

        public void LoadDigitalChannelHeaderDataFromBuffer(byte[] buffer)
        {
            Invert = BitConverter.ToUInt32(buffer, 0) != 0;
            Id = Channelv1.ReadText(buffer, 8, (int)BitConverter.ToUInt32(buffer, 4));
        }

        public DigitalChannel Copy()
        {
            return (DigitalChannel)MemberwiseClone();
        }
    }
}
