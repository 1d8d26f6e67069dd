// Stand-in for SciChart's data series (SciChart.Charting.Model.DataSeries, SciChart WPF package):
// X and Y value lists with the name, tag, count, min/max and clone the project uses. No WPF types,
// so it also runs under Mono.
using System;
using System.Collections.Generic;

namespace SciChart.Charting.Model.DataSeries
{
    public interface IDataSeries
    {
        string SeriesName { get; set; }
        int Count { get; }
        IComparable XMin { get; }
        IComparable XMax { get; }
        IComparable YMin { get; }
        IComparable YMax { get; }
    }

    public class XyDataSeries<TX, TY> : IDataSeries
        where TX : IComparable
        where TY : IComparable
    {
        private readonly List<TX> xValues = new List<TX>();
        private readonly List<TY> yValues = new List<TY>();

        public IList<TX> XValues { get { return xValues; } }
        public IList<TY> YValues { get { return yValues; } }

        public string SeriesName { get; set; }
        public object Tag { get; set; }

        /// <summary>
        /// Number of complete (x, y) points; XValues and YValues may be filled one after the other.
        /// </summary>
        public int Count { get { return Math.Min(xValues.Count, yValues.Count); } }

        public void Append(TX x, TY y)
        {
            xValues.Add(x);
            yValues.Add(y);
        }

        public TX XMin { get { return Extreme(xValues, -1); } }
        public TX XMax { get { return Extreme(xValues, 1); } }
        public TY YMin { get { return Extreme(yValues, -1); } }
        public TY YMax { get { return Extreme(yValues, 1); } }

        IComparable IDataSeries.XMin { get { return XMin; } }
        IComparable IDataSeries.XMax { get { return XMax; } }
        IComparable IDataSeries.YMin { get { return YMin; } }
        IComparable IDataSeries.YMax { get { return YMax; } }

        /// <summary>
        /// Copies the values, name and tag into a new series.
        /// </summary>
        public IDataSeries Clone()
        {
            XyDataSeries<TX, TY> copy = new XyDataSeries<TX, TY> { SeriesName = SeriesName, Tag = Tag };
            copy.xValues.AddRange(xValues);
            copy.yValues.AddRange(yValues);
            return copy;
        }

        // sign 1 gives the largest value, -1 the smallest; an empty list gives default(T).
        private static T Extreme<T>(List<T> values, int sign)
        {
            T result = default(T);
            for (int i = 0; i < values.Count; i++)
            {
                if (i == 0 || Comparer<T>.Default.Compare(values[i], result) * sign > 0)
                {
                    result = values[i];
                }
            }
            return result;
        }
    }
}
