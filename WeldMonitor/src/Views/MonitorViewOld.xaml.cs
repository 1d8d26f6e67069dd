/*
 * Code-behind for a user control whose Exit menu item closes the application's main window.
 */
using System.Windows;
using System.Windows.Controls;
using WeldMonitor.ViewModel;


namespace WeldMonitor.Views
{
    public partial class MonitorViewOld : UserControl
    {
        public MonitorViewOld()
        {
            InitializeComponent();
        }


        private void MenuExit_OnClick(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.Close();
        }
    }
}
