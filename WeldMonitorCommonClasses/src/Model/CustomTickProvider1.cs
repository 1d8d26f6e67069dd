/*
 * Supplies major ticks for a SciChart numeric axis and forces its visible range to run from Max
 * down to a rounded, even start a little below Min. Minor ticks are always empty, and Init and
 * UpdateTicks do nothing.
 */
using System;
using System.Collections.Generic;
using SciChart.Charting.Numerics.TickProviders;
using SciChart.Charting.Visuals.Axes;

namespace WeldMonitorCommonClasses.Model
{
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
            var myAxis = axis as NumericAxis;

            var visibleRange = myAxis.VisibleRange;

            var maximumRange = myAxis.GetMaximumRange();

            var tenPercent = (Max - Min) / 10.0;
            var tens = Math.Log10(tenPercent);
            // When Max equals Min the tenth is zero and Log10 gives negative infinity, so digits
            // falls back to 0.
            var digits = double.IsInfinity(tens) ? 0 : -Convert.ToInt32(tens);
            // Rounds to the magnitude of a tenth of the span. Negative digits round to tens,
            // hundreds and so on, so larger spans work too.
            var min = RoundToDigits((Min - tenPercent), digits);
            // With Min 4 and Max 14 the tenth is 1 and digits is 0, so min is 3, which is odd and
            // steps back to 2. A negative remainder never takes this branch.
            if ((min % 2) > 0.0)
                min = RoundToDigits((Min - (2 * tenPercent)), digits);

            myAxis.VisibleRange.Min = min;
            myAxis.VisibleRange.Max = Max;

            double currentTick = min;
            // Ticks are not clipped at Max: there are always MaxAutoTicks of them, MajorDelta
            // apart.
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

        /// <summary>
        /// Math.Round rejects negative digits, so those cases divide by a power of ten instead:
        /// 1234 with digits -2 gives 12 times 100, which is 1200.
        /// </summary>
        private static double RoundToDigits(double value, int digits)
        {
            if (digits >= 0)
                return Math.Round(value, digits);
            var scale = Math.Pow(10, -digits);
            return Math.Round(value / scale) * scale;
        }
    }
}
