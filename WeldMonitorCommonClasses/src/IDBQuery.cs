using System;
using System.Collections.Generic;

namespace WeldMonitorCommonClasses
{
    /// <summary>
    /// Filter settings of a sample or sample-set query; each IsFilterBy... flag switches on the
    /// value next to it.
    /// </summary>
    public interface IDBQuery : ICloneable
    {
        bool IsFilterBySampleSet { get; set; }
        bool IsFilterByDate { get; set; }
        DateTime StartPeriod { get; set; }
        DateTime EndPeriod { get; set; }
        bool IsFilterByType { get; set; }
        bool IsSynthetic { get; set; }
        bool IsFilterBySampleNames { get; set; }
        List<string> SampleNames { get; set; }
        bool IsFilterBySerialNumber { get; set; }
        string SerialNumber { get; set; }
        bool IsFilterByWeldmentNumber { get; set; }
        string WeldmentNumber { get; set; }
        bool IsFilterByItemNumber { get; set; }
        string ItemNumber { get; set; }
        bool IsFilterByGUID { get; set; }
        string GUID { get; set; }
    }
}
