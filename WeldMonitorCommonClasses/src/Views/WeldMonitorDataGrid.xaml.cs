/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;

using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.ViewModel;

namespace WeldMonitorCommonClasses.Views
{
	public partial class WeldMonitorDataGrid : UserControl
	{
		public WeldMonitorDataGrid()
		{
			InitializeComponent();
		}
	}
}
