using System.Collections.Generic;
using SciChart.Charting.Model.DataSeries;
using WeldMonitorCommonClasses.ViewModel;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// One channel of the analysis view: its name, its filtered traces (one per sample) and the
    /// plot that shows them.
    /// </summary>
    public class DataChannel
    {
        public string ChannelName;

        public List<XyDataSeries<float, float>> filteredxyDataSeries = new List<XyDataSeries<float, float>>();

        public PlotContainerViewModel filteredDataPlotContainer;

        public IFilterValueProvider channelfsvm;
    }
}
