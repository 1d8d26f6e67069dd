using System;
using System.Globalization;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.LabelProviders;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// Y axis labels in engineering notation: the labels show the value divided by 10^n, n a
    /// multiple of 3 taken from the largest visible magnitude, and ExponentString (e.g. " (x1E3)",
    /// "" when n is 0) is what the plot appends to its axis title.
    /// </summary>
    public class CustomTickLabel1 : ILabelProvider
    {
        private NumericAxis axis;
        private int exponent = 0;

        public string ExponentString { get; private set; } = "";

        public void Init(IAxisCore parentAxis)
        {
            axis = parentAxis as NumericAxis;
        }

        public void OnBeginAxisDraw()
        {
            exponent = 0;
            if (axis?.VisibleRange != null)
            {
                double largest = Math.Max(Math.Abs(Convert.ToDouble(axis.VisibleRange.Min)), Math.Abs(Convert.ToDouble(axis.VisibleRange.Max)));
                if (largest > 0)
                {
                    exponent = (int)Math.Floor(Math.Log10(largest) / 3) * 3;
                }
            }
            ExponentString = exponent == 0 ? "" : " (x1E" + exponent.ToString() + ")";
        }

        public ITickLabelViewModel CreateDataContext(IComparable dataValue)
        {
            return new BinaryDataTickLabelViewModel { Text = FormatLabel(dataValue) };
        }

        public ITickLabelViewModel UpdateDataContext(ITickLabelViewModel itlvm, IComparable dataValue)
        {
            itlvm.Text = FormatLabel(dataValue);
            return itlvm;
        }

        public string FormatLabel(IComparable dataValue)
        {
            return (Convert.ToDouble(dataValue) / Math.Pow(10, exponent)).ToString("0.###", CultureInfo.CurrentCulture);
        }

        public string FormatCursorLabel(IComparable dataValue)
        {
            return Convert.ToDouble(dataValue).ToString("G4", CultureInfo.CurrentCulture);
        }
    }
}
