using System.IO;
using WeldMonitorCommonClasses;
using Xunit;

namespace WeldMonitor.Tests
{
    public class SampleSetFileTests
    {
        // A decimal column after a whole-number one makes every channel double; a comma, which
        // Export writes on comma-decimal machines, is a decimal mark too.
        [Theory]
        [InlineData("1.5\n1000\t2\t2.5\n2000\t3\t3.5")]
        [InlineData("1,5\n1000\t2\t2,5\n2000\t3\t3,5")]
        public void ImportReadsDecimalColumnsAfterWholeNumberOnes(string rest)
        {
            string path = Path.Combine(Path.GetTempPath(), "SampleSetFileTests.txt");
            File.WriteAllText(path, "Time\tA\tB\n0\t1\t" + rest + "\n");
            try
            {
                var set = new SimultaneousSamplesSet();
                Assert.True(SimultaneousSampleSetTextFileIO.Import(path, ref set));
                Assert.Equal(new double[] { 1, 2, 3 }, set.ListOfSamples[0].SamplesDouble);
                Assert.Equal(new double[] { 1.5, 2.5, 3.5 }, set.ListOfSamples[1].SamplesDouble);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
