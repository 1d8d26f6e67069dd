using System.Windows.Controls;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for WaveformInfo.xaml
    /// </summary>
    public partial class WaveformInfo : UserControl
    {
        public WaveformInfo()
        {
            InitializeComponent();
        }
    }
}
