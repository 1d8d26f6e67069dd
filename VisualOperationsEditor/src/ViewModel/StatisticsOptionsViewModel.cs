namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// Model for the Statistics options dialog: the same whole-waveform or time-range choice as the
    /// Integration options.
    /// </summary>
    internal class StatisticsOptionsViewModel : IntegrationOptionsViewModel
    {
    }
}
