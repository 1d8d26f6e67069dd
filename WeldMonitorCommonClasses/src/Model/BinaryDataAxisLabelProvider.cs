using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using System;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// Labels tick values 0 and 1 as "0" and "1" and leaves every other tick blank. A non-integer
    /// value is rounded by Convert.ToInt32 before the check.
    /// </summary>
    class BinaryDataAxisLabelProvider : ILabelProvider
    {
        public void Init(SciChart.Charting.Visuals.Axes.IAxisCore parentAxis)
        {
            // can do parentAxis DrawingProvider checks here if we went to do something subclass specific after the parentAxis is created or assigned to a chart
        }

        public void OnBeginAxisDraw()
        {
            // do things when the axis begins to draw
        }

        public ITickLabelViewModel CreateDataContext(IComparable dataValue)
        {
            BinaryDataTickLabelViewModel tls = new BinaryDataTickLabelViewModel() { };
            tls.Text = FormatLabel(dataValue);
            return tls;
        }

        /// <summary>
        /// The axis hands back an existing view model here, so only its Text needs updating.
        /// </summary>
        public ITickLabelViewModel UpdateDataContext(ITickLabelViewModel itlvm, IComparable dataValue)
        {
            itlvm.Text = FormatLabel(dataValue);
            return itlvm;
        }

        public string FormatLabel(IComparable dataValue)
        {
            string retval = "";

            int i = Convert.ToInt32(dataValue);
            if (i == 0)
            {
                retval = $"0";
            }
            else if (i == 1)
            {
                retval = $"1";
            }
                

            return retval;
        }

        /// <summary>
        /// The cursor label is this constant text whatever the value.
        /// </summary>
        public string FormatCursorLabel(IComparable dataValue)
        {
            return "Binary";
        }

    }
}
