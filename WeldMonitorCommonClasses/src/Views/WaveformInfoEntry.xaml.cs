using System.Windows.Controls;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for WaveformInfoEntry.xaml
    /// </summary>
    public partial class WaveformInfoEntry : UserControl
    {
        /// <summary>
        /// Only runs component setup; the behaviour comes from the XAML.
        /// </summary>
        public WaveformInfoEntry()
        {
            InitializeComponent();
        }
    }
}
