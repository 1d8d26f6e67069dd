/*
 * Code-behind for a user control whose constructor only loads its XAML markup.
 */
namespace VisualOperationsEditor.Views
{
    using System.Windows.Controls;

    public partial class Comparator : UserControl
    {
        public Comparator()
        {
            this.InitializeComponent();
        }
    }
}
