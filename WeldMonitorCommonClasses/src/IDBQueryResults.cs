using System.Collections.Generic;

namespace WeldMonitorCommonClasses
{
    /// <summary>
    /// What a query found.
    /// </summary>
    public interface IDBQueryResults
    {
        List<SimultaneousSamplesSet> ListOfSampleSetsFound { get; set; }
    }
}
