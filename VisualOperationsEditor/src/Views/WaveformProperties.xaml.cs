using System.Windows.Controls;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for WaveformProperties.xaml
    /// </summary>
    public partial class WaveformProperties : UserControl
    {
        public WaveformProperties()
        {
            InitializeComponent();
        }
    }
}
