namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// How an analysis filters its channels: not at all, all with AllFilterFrequency, or each
    /// with its own ChannelFilter. Stored as an INT in AnalysisParameterSet.FilterType.
    /// </summary>
    public enum FilterType
    {
        None,
        All,
        Each,
    }
}
