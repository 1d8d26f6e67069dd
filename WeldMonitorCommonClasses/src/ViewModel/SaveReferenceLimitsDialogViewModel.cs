namespace WeldMonitorCommonClasses.ViewModel
{
    /// <summary>
    /// View model of SaveReferenceLimitsDialog: the same OK/Cancel dialog as
    /// SaveReferenceLimitsDialogv1.
    /// </summary>
    public class SaveReferenceLimitsDialogViewModel : SaveReferenceLimitsDialogv1ViewModel
    {
    }
}
