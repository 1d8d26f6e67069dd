/*
 * Code-behind that only builds the ConfigureSerialPort control from its XAML markup and adds no
 * logic of its own.
 */
using System.Collections.Concurrent;

using System.Windows;
using System.Windows.Controls;
using System.Timers;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for ConfigureSerialPort.xaml
    /// </summary>
    public partial class ConfigureSerialPort : UserControl
    {
        public ConfigureSerialPort()
        {
            // Creates the elements declared in the XAML.
            InitializeComponent();
        }
    }
}
