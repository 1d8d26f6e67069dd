// Stand-in for SciChart's label provider contract (SciChart.Charting.Visuals.Axes.LabelProviders,
// SciChart WPF package), as the project's label providers implement it.
using System;

namespace SciChart.Charting.Visuals.Axes.LabelProviders
{
    public interface ITickLabelViewModel
    {
        string Text { get; set; }
    }

    public interface ILabelProvider
    {
        void Init(IAxisCore parentAxis);
        void OnBeginAxisDraw();
        ITickLabelViewModel CreateDataContext(IComparable dataValue);
        ITickLabelViewModel UpdateDataContext(ITickLabelViewModel labelDataContext, IComparable dataValue);
        string FormatLabel(IComparable dataValue);
        string FormatCursorLabel(IComparable dataValue);
    }
}
