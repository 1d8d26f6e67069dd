/*
 * Code-behind for a user control that adds no logic beyond loading its XAML markup.
 */
namespace VisualOperationsEditor.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using VisualOperationsEditor.ViewModel;

    public partial class SetIoPin : UserControl
    {
        public SetIoPin()
        {
            this.InitializeComponent();
        }
    }
}
