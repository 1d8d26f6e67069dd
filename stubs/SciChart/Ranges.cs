// Stand-in for SciChart's ranges (SciChart.Data.Model, SciChart WPF package). No WPF types.
using System;
using System.Globalization;

namespace SciChart.Data.Model
{
    public interface IRange
    {
        IComparable Min { get; set; }
        IComparable Max { get; set; }
    }

    public class DoubleRange : IRange
    {
        public DoubleRange(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; set; }
        public double Max { get; set; }

        IComparable IRange.Min
        {
            get { return Min; }
            set { Min = Convert.ToDouble(value, CultureInfo.InvariantCulture); }
        }

        IComparable IRange.Max
        {
            get { return Max; }
            set { Max = Convert.ToDouble(value, CultureInfo.InvariantCulture); }
        }
    }
}
