namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// Verdict of ReferenceLimitsChecker for a sample (Sample.ReferenceLimitsCheckResult column).
    /// </summary>
    public enum ReferenceLimitsCheckResult
    {
        NotChecked,
        WithinLimits,
        NotWithinLimits
    }
}
