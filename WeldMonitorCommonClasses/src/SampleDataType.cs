/*
 * Defines the two sample type codes as separate bits and maps each to its element size in bytes,
 * returning 0 for any other code.
 */
namespace WeldMonitorCommonClasses
{
    public class SampleDataType
    {

        public const uint UINT16 = 0x0002;
        public const uint YDOUBLE = 0x0008;

        public static int SizeOfTypeInBytes(uint sampleType)
        {
            if (sampleType == SampleDataType.UINT16)
                return 2;
            else if (sampleType == SampleDataType.YDOUBLE)
                return 8;

            return 0;
        }
    }
}
