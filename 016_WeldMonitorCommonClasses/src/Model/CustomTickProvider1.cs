using System;
using System.Collections.Generic;
using SciChart.Charting.Numerics.TickProviders;
using SciChart.Charting.Visuals.Axes;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// Major ticks start near Min, step by the axis MajorDelta and ignore the axis range. There are
    /// no minor ticks.
    /// </summary>
    public class CustomTickProvider1 : ITickProvider
    {
        public double Max { get; set; }

        public double Min { get; set; }

        public void Init(IAxisCore axis)
        {
        }

        public IList<double> GetMajorTicks(IAxisParams axis)
        {
            var ticks = new List<double>();
            // The axis must be a NumericAxis.
            var myAxis = axis as NumericAxis;

            var visibleRange = myAxis.VisibleRange;

            var maximumRange = myAxis.GetMaximumRange();

            var tenPercent = (Max - Min) / 10.0;
            var tens = Math.Log10(tenPercent);
            // Rounds to the magnitude of a tenth of the span. Math.Round accepts only 0 to 15
            // digits, so that tenth can be at most about 3.16.
            var min = Math.Round((Min - tenPercent), -Convert.ToInt32(tens));
            // An odd start moves one more tenth down. For example, Min=2 and Max=12 give 1, then
            // 0. A negative remainder is never above zero, so negative starts stay as they are.
            if ((min % 2) > 0.0)
                min = Math.Round((Min - (2 * tenPercent)), -Convert.ToInt32(tens));

            myAxis.VisibleRange.Min = min;
            myAxis.VisibleRange.Max = Max;

            double currentTick = min;
            // Always returns MaxAutoTicks ticks, even past Max.
            for (int i = 0; i < myAxis.MaxAutoTicks; i++)
            {
                ticks.Add(currentTick);
                currentTick += myAxis.MajorDelta;
            }
            return ticks;
        }

        public IList<double> GetMinorTicks(IAxisParams axis)
        {
            return new List<double>();
        }

        public void UpdateTicks() { }
    }
}
