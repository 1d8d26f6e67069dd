namespace WeldMonitor.Model
{
    /// <summary>
    /// One opened data set, as IDataService hands it to its callbacks.
    /// </summary>
    public class DataItem
    {
    }
}
