using System.Collections.ObjectModel;

namespace WeldMonitorCommonClasses.ViewModel
{
    /// <summary>
    /// One row of the constants window: the constant's id and value.
    /// </summary>
    public class ConstantDisplayData
    {
        public string Id { get; set; } = "";
        public double ConstantValue { get; set; }
    }

    /// <summary>
    /// Rows of the constants window; the DisplayConstant operations add to it.
    /// </summary>
    public class DisplayConstantViewModel
    {
        public ObservableCollection<ConstantDisplayData> ConstantsDisplayDataList { get; set; } = new ObservableCollection<ConstantDisplayData>();
    }
}
