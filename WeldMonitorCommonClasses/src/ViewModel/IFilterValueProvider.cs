namespace WeldMonitorCommonClasses.ViewModel
{
    /// <summary>
    /// The filter frequency a channel's slider is set to (the analysis view's slider view model).
    /// </summary>
    public interface IFilterValueProvider
    {
        double FilterValue { get; }
    }
}
