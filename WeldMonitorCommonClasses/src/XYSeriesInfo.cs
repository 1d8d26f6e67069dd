/*
 * Pairs a sample's database ID with its unit string, in public mutable fields.
 */
namespace WeldMonitorCommonClasses
{
    public class XYSeriesInfo
    {
        public long SampleDBID;
        public string SampleUnits;
        public XYSeriesInfo(long sampleDBI, string sampleUnits)
        {
            SampleDBID = sampleDBI;
            SampleUnits = sampleUnits;
        }
    }
}
