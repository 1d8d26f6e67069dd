/*
 * Contract for operations whose result is a list of waveform data vectors.
 */
using System.Collections.Generic;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    public interface IWaveformProvider
    {
        List<DataVector> GetWaveforms();
    }
}
