/*
 * User control with no code of its own beyond loading its XAML through InitializeComponent.
 */
using System.Windows.Controls;
namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for PropertyValueDataGrid.xaml
    /// </summary>
    public partial class PropertyValueDataGrid : UserControl
    {
        public PropertyValueDataGrid()
        {
            InitializeComponent();
        }
    }
}
