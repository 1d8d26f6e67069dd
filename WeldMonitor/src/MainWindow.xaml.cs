/*
 * Window code-behind: the Exit menu item closes the window, and closing it disposes the view
 * model.
 */
using System;
using System.Windows;
using WeldMonitor.ViewModel;

namespace WeldMonitor
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void MenuExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Expects DataContext to be a MainViewModel; any other object makes the cast throw.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            ((MainViewModel)DataContext).Dispose();
        }
    }
}
