// Stand-in for SciChart's tick provider contract (SciChart.Charting.Numerics.TickProviders,
// SciChart WPF package), as the project's tick providers implement it.
using System.Collections.Generic;
using SciChart.Charting.Visuals.Axes;

namespace SciChart.Charting.Numerics.TickProviders
{
    public interface ITickProvider
    {
        void Init(IAxisCore axis);
        IList<double> GetMajorTicks(IAxisParams axis);
        IList<double> GetMinorTicks(IAxisParams axis);
    }
}
