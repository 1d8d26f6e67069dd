/*
 * Holds the output of an analysis run and carries it to the windows that show it. AnalysisResults
 * gathers display items and plot buckets; each bucket lists the shapes of one plot, and every
 * shape gives its coordinates as variable names held in strings rather than as numbers.
 * PluginEvents relays the results: the scatter-plot event passes the bucket list itself, while the
 * other three events carry no data, so their handlers must read the results from wherever they are
 * kept.
 */
using System;
using System.Collections.Generic;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// Results of the last analysis run (WeldMonitorState.PreviousAnalysisResults): the display
    /// items, each named by the operation that shows it (e.g. "DisplayConstant"), and the plot
    /// buckets whose shapes refer to variables by name.
    /// </summary>
    public class AnalysisResults
    {
        /// <summary>
        /// A new instance reports no results until this is set true, and both lists start empty
        /// rather than null, so callers can enumerate or add to them without a null check.
        /// </summary>
        public bool IsAnalysisResultsAvailable { get; set; } = false;
        public List<DisplayResultItem> DisplayResult { get; set; } = new List<DisplayResultItem>();
        public List<AnalysisResultsBucket> Buckets { get; set; } = new List<AnalysisResultsBucket>();
    }

    public class DisplayResultItem
    {
        public string ComponentType { get; set; } = "";
    }

    /// <summary>
    /// The shapes of one results plot.
    /// </summary>
    public class AnalysisResultsBucket
    {
        public List<ScatterPlotResult> ScatterPlots { get; set; } = new List<ScatterPlotResult>();
        public List<HorizontalLineResult> HorizontalLines { get; set; } = new List<HorizontalLineResult>();
        public List<VerticalLineResult> VerticalLines { get; set; } = new List<VerticalLineResult>();
        public List<BoxResult> Boxes { get; set; } = new List<BoxResult>();
        public List<RectangleResult> Rectangles { get; set; } = new List<RectangleResult>();
    }

    public class ScatterPlotResult
    {
        public string XAxisVariable { get; set; } = "";
        public string YAxisVariable { get; set; } = "";
    }

    public class HorizontalLineResult
    {
        public string HorizontalLineStartYAxisVariable { get; set; } = "";
    }

    public class VerticalLineResult
    {
        public string VerticalLineStartYAxisVariable { get; set; } = "";
    }

    public class BoxResult
    {
        public string BoxTopLeftXAxisVariable { get; set; } = "";
        public string BoxTopLeftYAxisVariable { get; set; } = "";
        public string BoxBottomRightXAxisVariable { get; set; } = "";
        public string BoxBottomRightYAxisVariable { get; set; } = "";
    }

    public class RectangleResult
    {
        public string RectangleTopLeftXAxisVariable { get; set; } = "";
        public string RectangleTopLeftYAxisVariable { get; set; } = "";
        public string RectangleBottomRightXAxisVariable { get; set; } = "";
        public string RectangleBottomRightYAxisVariable { get; set; } = "";
    }

    /// <summary>
    /// Tells the results windows (WeldMonitorState.PluginEvents) that new results are there to
    /// show. Each Raise method invokes its event when it has subscribers.
    /// </summary>
    public class PluginEvents
    {
        public event Action<List<AnalysisResultsBucket>> PlotScatterPlotAnalysisResults2;
        public event EventHandler BinaryAnalysisResults;
        public event EventHandler ConstantAnalysisResults;
        public event EventHandler DisplayExecutionTimeAnalysisResults;

        /// <summary>
        /// The handler receives the caller's own list instance, so a handler that changes it
        /// changes the caller's buckets too.
        /// </summary>
        public void RaisePlotScatterPlotAnalysisResults2Event(List<AnalysisResultsBucket> buckets)
        {
            // With no subscribers the null-conditional call does nothing; if a handler throws, the
            // exception reaches the caller and later handlers are not run.
            PlotScatterPlotAnalysisResults2?.Invoke(buckets);
        }

        public void RaiseBinaryAnalysisResultsEvent()
        {
            // The sender is this PluginEvents instance, and the arguments are always
            // EventArgs.Empty.
            BinaryAnalysisResults?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseConstantAnalysisResultsEvent()
        {
            ConstantAnalysisResults?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseDisplayExecutionTimeAnalysisResultsEvent()
        {
            DisplayExecutionTimeAnalysisResults?.Invoke(this, EventArgs.Empty);
        }
    }
}
