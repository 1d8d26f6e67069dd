/*
 * Contract for operations that read from two upstream waveform providers.
 */
namespace Operations.Model
{
    interface ITwoWaveformReader
    {
        IWaveformProvider IWP1 { get; set; }
        IWaveformProvider IWP2 { get; set; }
    }
}
