using System.Windows;
using VisualOperationsEditor.Views;

namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// Diagram symbol model for the Statistics block. Statistics reads the same range settings as
    /// Integration; only the dialog differs.
    /// </summary>
    internal class StatisticsViewModel : IntegrationViewModel
    {
        protected override Window CreateOptionsWindow()
        {
            return new StatisticsOptions();
        }
    }
}
