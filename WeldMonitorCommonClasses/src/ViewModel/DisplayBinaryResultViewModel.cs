using System.Collections.ObjectModel;

namespace WeldMonitorCommonClasses.ViewModel
{
    /// <summary>
    /// One row of the binary results window: the result's id and its pass (true) or fail value.
    /// </summary>
    public class BinaryResultsDisplayData
    {
        public string Id { get; set; } = "";
        public bool BinaryResult { get; set; }
    }

    /// <summary>
    /// Rows of the binary results window; the DisplayBinaryResult operations add to it.
    /// </summary>
    public class DisplayBinaryResultViewModel
    {
        public ObservableCollection<BinaryResultsDisplayData> BinaryResultsDisplayDataList { get; set; } = new ObservableCollection<BinaryResultsDisplayData>();
    }
}
