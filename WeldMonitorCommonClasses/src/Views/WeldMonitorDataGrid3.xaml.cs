/*
 * Code-behind whose constructor only loads the control's XAML content.
 */
using System.Windows.Controls;

namespace WeldMonitorCommonClasses.Views
{
	public partial class WeldMonitorDataGrid3 : UserControl
	{
		public WeldMonitorDataGrid3()
		{
			InitializeComponent();
		}
	}
}
