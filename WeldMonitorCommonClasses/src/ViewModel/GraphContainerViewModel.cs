/*
 * Keeps an ordered list of PlotInfo entries, each pairing a plot ID and order number with a
 * PlotContainerViewModel. AddPlot keeps the list sorted by PlotOrder. RemovePlot disposes an entry
 * and drops it by list index. Dispose disposes every remaining entry and then releases the list
 * itself, after which neither AddPlot nor RemovePlot can be called.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Charting.Model;
using SciChart.Charting.Visuals;
using SciChart.Core;
using SciChart.Data;
using SciChart.Charting.Model.DataSeries;
using WeldMonitorCommonClasses.Model;
using SciChart.Charting;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using System.Dynamic;

namespace WeldMonitorCommonClasses.ViewModel
{
    public class GraphContainerViewModel : IDisposable
    {
        public ObservableCollection<PlotInfo> Plots { get; set; } = new ObservableCollection<PlotInfo>();

        public GraphContainerViewModel()
        {
           
        }

        private bool disposed = false;

        #region Dispose Pattern

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);  //don't bother with the finalizer
        }

        protected virtual void Dispose(bool disposing)
        {

            if (!disposed)
            {
                if (disposing)
                {
                    // Free other state (managed objects).
                    foreach (PlotInfo p in Plots)
                    {
                        if (p != null)
                        {
                            p.Dispose();
                        }
                    }
                    // From here Plots is null, so any later AddPlot or RemovePlot call throws
                    // NullReferenceException.
                    Plots = null;

                    disposed = true;
                }
            }
        }
        #endregion Dispose Pattern

        /// <summary>
        /// Removes a plot from the plots collection
        /// </summary>
        /// <param name="plotnumber"></param>
        public void RemovePlot(int plotnumber)
        {
            // plotnumber is a position in Plots, not a PlotOrder value; the entry is disposed
            // before it is removed, and an index outside 0..Count-1 throws
            // ArgumentOutOfRangeException.
            Plots[plotnumber].Dispose();
            Plots.RemoveAt(plotnumber);
        }
/// <summary>
/// Adds a SciChart plot to the Plots collection
/// </summary>
/// <param name="pcvm"></param>
/// <param name="plotOrder"></param>
        public void AddPlot(PlotContainerViewModel pcvm, int plotOrder)
        {
            PlotInfo pi = new PlotInfo();
            pi.PlotID = "plot " + plotOrder.ToString();
            pi.PlotContainerVM = pcvm;
            pi.PlotOrder = plotOrder;
            // The new entry goes before the first entry with a larger PlotOrder, so equal orders
            // land after existing ones; e.g. orders [1,3] plus 2 gives [1,2,3], and a further 3
            // finds no larger value and is appended as [1,2,3,3].
            bool inserted = false;
            for (int i = 0; i < Plots.Count; i++)
            {
                if (plotOrder < Plots[i].PlotOrder)
                {
                    Plots.Insert(i, pi);
                    inserted = true;
                    break;
                }
            }
            if (!inserted)
            {
                Plots.Add(pi);
            }
        }
    }
}
