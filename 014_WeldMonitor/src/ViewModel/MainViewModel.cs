namespace WeldMonitor.ViewModel
{
    /// <summary>
    /// The main window's view model: creates the program's parts at start and releases them on exit.
    /// </summary>
    public class MainViewModel
    {
    }
}
