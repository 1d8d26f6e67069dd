/*
 * Code-behind that only builds the LongRunningActivityWindow from its XAML markup, with no logic
 * of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for LongRunningActivityWindow.xaml
    /// </summary>
    public partial class LongRunningActivityWindow : Window
    {
        public LongRunningActivityWindow()
        {
            InitializeComponent();
        }
    }
}
