/*
 * Code-behind that only builds the ConfigureSocket control from its XAML markup and adds no logic
 * of its own.
 */
using System.Collections.Concurrent;
using System.Timers;

using System.Windows;
using System.Windows.Controls;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for ConfigureSocket.xaml
    /// </summary>
    public partial class ConfigureSocket : UserControl
    {
        public ConfigureSocket()
        {
            // Creates the elements declared in the XAML.
            InitializeComponent();
        }
    }
}
