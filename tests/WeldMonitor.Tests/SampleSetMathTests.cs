/*
 * Checks that the multi-sample function the math operation factory returns for ID 3 averages point
 * by point across several sample sets.
 */
using System;
using System.Collections.Generic;
using WeldMonitorCommonClasses;
using Xunit;

namespace WeldMonitor.Tests
{
    public class SampleSetMathTests
    {
        // Sets (10, 20), (20, 40) and (30, 60) average to (20, 40), the first point as well,
        // through the factory's "Avg" entry (ID 3).
        [Fact]
        public void AverageOfThreeSamplesCountsEachSetOnce()
        {
            var sets = new List<SamplesContainer>();
            foreach (ushort value in new ushort[] { 10, 20, 30 })
            {
                // Each set holds two UInt16 samples, a value and its double.
                sets.Add(new SamplesContainer("s", "d", DateTime.Now, new ushort[] { value, (ushort)(2 * value) }, 1000, false));
            }
            // Starts null; the call below fills it through its ref argument.
            SamplesContainer average = null;
            Assert.True(new MathOperationFactory().GetMultiSampleFunction(3, out var avg));
            Assert.True(avg(sets, 0, ref average));
            Assert.Equal(new ushort[] { 20, 40 }, average.SamplesUInt16);
        }
    }
}
