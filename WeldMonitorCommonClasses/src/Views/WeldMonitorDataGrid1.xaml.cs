/*
 * Code-behind for a user control whose constructor only loads its XAML content.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;


namespace WeldMonitorCommonClasses.Views
{
    public partial class WeldMonitorDataGrid1 : UserControl
    {
        public WeldMonitorDataGrid1()
        {
            InitializeComponent();
        }
    }
}
