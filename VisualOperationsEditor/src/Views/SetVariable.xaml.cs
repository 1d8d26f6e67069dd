/*
 * Code-behind for a user control whose constructor only loads its XAML markup, adding no further
 * behavior.
 */
using System.Windows;
using System.Windows.Controls;
using VisualOperationsEditor.ViewModel;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for SetVariable.xaml
    /// </summary>
    public partial class SetVariable : UserControl
    {
        public SetVariable()
        {
            InitializeComponent();
        }
    }
}
