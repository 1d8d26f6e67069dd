/*
 * Checks that DebugLog returns queued messages oldest first, each only once, and an empty string
 * when none remain.
 */
using Xunit;

namespace WeldMonitor.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, which keeps the shared static log
    /// unshared during this test.
    /// </summary>
    [Collection("DebugLog")]
    public class DebugLogTests
    {
        [Fact]
        public void MessagesComeBackOldestFirstOnceEachThenEmpty()
        {
            DebugLog.DebugLog.Clear();
            Assert.Equal("", DebugLog.DebugLog.GetNext());

            DebugLog.DebugLog.Add("first");
            DebugLog.DebugLog.Add("second");

            Assert.Equal("first", DebugLog.DebugLog.GetNext());
            Assert.Equal("second", DebugLog.DebugLog.GetNext());
            Assert.Equal("", DebugLog.DebugLog.GetNext());
        }
    }
}
