using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using System;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// Labels a two-state axis: tick value 0 reads "In", 1 reads "Out", and any other tick gets an
    /// empty label.
    /// </summary>
    class ChannelReferenceLimitsLabelProvider : ILabelProvider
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
        /// Reuses the view model the axis passes in, so redrawing only rewrites Text.
        /// </summary>
        public ITickLabelViewModel UpdateDataContext(ITickLabelViewModel itlvm, IComparable dataValue)
        {
            itlvm.Text = FormatLabel(dataValue);
            return itlvm;
        }

        public string FormatLabel(IComparable dataValue)
        {
            string retval = "";

            // Convert.ToInt32 rounds a double to the nearest integer, with halves going to the
            // even one. So 0.4 and 0.5 label as "In", and 1.5 becomes 2, which gets no label. A
            // value outside the Int32 range throws OverflowException.
            int i = Convert.ToInt32(dataValue);
            if (i == 0)
            {
                retval = "In";
            }
            else if (i == 1)
            {
                retval = "Out";
            }

            return retval;
        }

        public string FormatCursorLabel(IComparable dataValue)
        {
            return "Cursor Label";
        }

    }
}
