/*
 * Code-behind that only builds the DisplayConstant window from its XAML markup, with no logic of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for DisplayConstant.xaml
    /// </summary>
    public partial class DisplayConstant : Window
    {

        public DisplayConstant()
        {
            InitializeComponent();
        }

    }
}
