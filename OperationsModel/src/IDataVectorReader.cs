/*
 * Contract for operations that read waveforms from one upstream provider.
 */
namespace Operations.Model
{
    interface IDataVectorReader
    {
        IWaveformProvider IDVP { get; set; }
    }
}
