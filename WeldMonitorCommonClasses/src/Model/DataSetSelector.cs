namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// A data set with a check box in an analysis parameter set; a row of the DataSetSelector
    /// table.
    /// </summary>
    public class DataSetSelector
    {
        public bool Selected { get; set; }

        public DataSet SelectorDataSet { get; set; }

        /// <summary>
        /// The copy shares the data set.
        /// </summary>
        public DataSetSelector Copy()
        {
            return new DataSetSelector { Selected = Selected, SelectorDataSet = SelectorDataSet };
        }
    }
}
