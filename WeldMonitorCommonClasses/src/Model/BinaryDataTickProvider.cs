using SciChart.Charting.Numerics.TickProviders;
using SciChart.Charting.Visuals.Axes;
using System.Collections.Generic;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// Fixes the axis ticks to exactly 0 and 1 whatever the visible range, which matches the two
    /// values the binary label providers name.
    /// </summary>
    class BinaryDataTickProvider : ITickProvider
    {
        public void Init(IAxisCore axis)
        {
            // initialize any parameters for the particular tick provider class
        }

        public IList<double> GetMajorTicks(IAxisParams axis)
        {
            List<double> majorTicks = new List<double>();

            // major ticks are the tick values with the bold lines and might have the nice round numbers (i.e. 0, 25, 50, 75, 100)

            majorTicks.Add(0);
            majorTicks.Add(1);

            return majorTicks;
        }

        /// <summary>
        /// An empty list means no minor ticks or minor gridlines are drawn.
        /// </summary>
        public IList<double> GetMinorTicks(IAxisParams axis)
        {
            List<double> minorTicks = new List<double>();

            // minor ticks are intervals between the majors ticks and might have odd numbers (i.e. 10, 20, 30, 40, 60, 70, 80, 90)

            return minorTicks;
        }
    }
}
