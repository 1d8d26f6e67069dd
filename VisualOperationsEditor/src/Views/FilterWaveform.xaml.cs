/*
 * Code-behind for a user control whose constructor does nothing beyond loading its XAML layout.
 */
namespace VisualOperationsEditor.Views
{
    using System.Windows.Controls;

    public partial class FilterWaveform : UserControl
    {
        public FilterWaveform()
        {
            this.InitializeComponent();
        }
    }
}
