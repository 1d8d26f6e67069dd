using System.Collections.Generic;

namespace WeldMonitorCommonClasses
{
    /// <summary>
    /// Channels recorded at the same time, one SamplesContainer per channel.
    /// </summary>
    public interface ISimultaneousSamplesSet
    {
        List<SamplesContainer> ListOfSamples { get; set; }
    }
}
