/*
 * Contract for operations that return a list of waveform property values.
 */
using System.Collections.Generic;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    interface IWaveformPropertyProvider
    {
        List<WaveformPropertyValue> GetWaveformProperties();
    }
}
