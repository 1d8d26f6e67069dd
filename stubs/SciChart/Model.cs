// Stand-in for SciChart's AxisCollection (SciChart.Charting.Model, SciChart WPF package).
using System.Collections.ObjectModel;
using SciChart.Charting.Visuals.Axes;

namespace SciChart.Charting.Model
{
    public class AxisCollection : ObservableCollection<NumericAxis>
    {
    }
}
