namespace WeldMonitorCommonClasses
{
    public partial class SamplesContainer
    {
        /// <summary>
        /// The SampleType codes of SampleDataType, as an enum.
        /// </summary>
        public enum SampleTypes : uint
        {
            SampleTypeUInt16 = SampleDataType.UINT16,
            SampleTypeDouble = SampleDataType.YDOUBLE,
        }
    }
}
