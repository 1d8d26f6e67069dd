// Stand-in for SciChart's extension methods (SciChart.Core.Extensions, SciChart WPF package).
using System;
using System.Globalization;

namespace SciChart.Core.Extensions
{
    public static class ComparableExtensions
    {
        public static double ToDouble(this IComparable value)
        {
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }
}
