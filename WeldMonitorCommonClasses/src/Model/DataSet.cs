using System;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// A named group of samples (DataSet table; samples linked through DataSetSample).
    /// </summary>
    public class DataSet
    {
        public Guid DbGuid { get; set; }
        public string Id { get; set; }
        public string Description { get; set; }
        public DateTime CreatedWhen { get; set; }
    }
}
