/*
 * Code-behind that only builds the DisplayBinaryResult window from its XAML markup, with no logic
 * of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for DisplayBinaryResult.xaml
    /// </summary>
    public partial class DisplayBinaryResult : Window
    {

        public DisplayBinaryResult()
        {
            InitializeComponent();
        }

    }
}
