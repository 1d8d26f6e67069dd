/*
 * Code-behind for a user control that only loads its XAML markup on construction.
 */
namespace VisualOperationsEditor.Views
{
    using System.Windows.Controls;

    public partial class ExpFunction : UserControl
    {
        public ExpFunction()
        {
            this.InitializeComponent();
        }
    }
}
