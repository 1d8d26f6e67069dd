using System.Collections.Generic;
using OperationsCommon.Model;
using WeldMonitorCommonClasses.Model;
using Xunit;

namespace WeldMonitor.Tests
{
    // The repositories are static: tests that use them share this collection, so they never run
    // at the same time.
    [Collection("OperationParameterRepository")]
    public class OperationParameterTests
    {
        [Fact]
        public void OperationParametersAreSetReadBackRefusedOnRepeatAndCleared()
        {
            OperationParameterRepository.ClearOperationParameters();
            Assert.True(OperationParameterRepository.SetOperationParameter(0, "Current", "120"));
            Assert.True(OperationParameterRepository.SetOperationParameter(0, "Time", "5"));
            Assert.True(OperationParameterRepository.SetOperationParameter(1, "Current", "130"));

            Assert.Equal("130", OperationParameterRepository.GetKvp("Current", 1));
            Assert.Equal("5", OperationParameterRepository.GetKvp("Time", 0));
            Assert.Equal(0, OperationParameterRepository.GetLowestSequenceNumberForKey("Current"));

            // The first value for a key and sequence number stays.
            Assert.False(OperationParameterRepository.SetOperationParameter(1, "Current", "999"));
            Assert.Equal("130", OperationParameterRepository.GetKvp("Current", 1));

            OperationParameterRepository.ClearOperationParameters();
            Assert.Equal("", OperationParameterRepository.GetKvp("Current", 1));
            Assert.Empty(OperationParameterRepository.GetCurrentOperationParameters());
        }

        [Fact]
        public void EachRunTakesTheLowestSequenceNumberThenDropsIt()
        {
            // Rows set out of order, as a remote client may send them.
            OperationParameterRepository.ClearOperationParameters();
            OperationParameterRepository.SetOperationParameter(5, "Current", "150");
            OperationParameterRepository.SetOperationParameter(0, "Current", "120");
            OperationParameterRepository.SetOperationParameter(0, "Time", "5");
            OperationParameterRepository.SetOperationParameter(1, "Current", "130");

            var run1 = OperationParameterRepository.GetCurrentOperationParameters();
            Assert.Equal("120", run1["Current"]);
            Assert.Equal("5", run1["Time"]);
            Assert.Equal("120", OperationParameterRepository.GetKvp("Current"));

            // Time had only row 0, so it is gone for the next run.
            var run2 = OperationParameterRepository.GetCurrentOperationParameters();
            Assert.Equal(new Dictionary<string, string> { { "Current", "130" } }, run2);
            Assert.Equal("150", OperationParameterRepository.GetCurrentOperationParameters()["Current"]);
            Assert.Empty(OperationParameterRepository.GetCurrentOperationParameters());
        }
    }
}
