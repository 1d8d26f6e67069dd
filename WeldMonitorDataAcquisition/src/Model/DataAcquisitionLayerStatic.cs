/*
 * Holds one shared IDataAcquisitionLayer instance that callers set and read.
 */
using NLog;
using WeldMonitorCommonClasses.Utilities;

namespace WeldMonitorDataAcquisition.Model
{
    public static class DataAcquisitionLayerStatic
    {
        public static IDataAcquisitionLayer DataAcquisitionLayer { get; set; }
    }
}
