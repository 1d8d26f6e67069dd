/*
 * Window for the single critical message box; the handler casts its DataContext to
 * CriticalUserMessageBoxViewModel and positions it when it loads.
 */
using System.Windows;
using System.Windows.Controls;
using CriticalMessages.Model;
using CriticalMessages.ViewModel;
using WeldMonitorCommonClasses.ViewModel;

namespace CriticalMessages.Views
{
    /// <summary>
    /// Interaction logic for CriticalUserMessageBox.xaml
    /// </summary>
    public partial class CriticalUserMessageBox : Window
    {
        public CriticalUserMessageBox()
        {
            InitializeComponent();
        }
    }
}
