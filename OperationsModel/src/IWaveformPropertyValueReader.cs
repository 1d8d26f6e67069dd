/*
 * Contract for operations that read from one waveform property provider.
 */
namespace Operations.Model
{
    interface IWaveformPropertyValueReader
    {
        IWaveformPropertyProvider WaveformPropertyValueProvider { get; set; }
    }
}
