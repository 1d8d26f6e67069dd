using System.Windows.Controls;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for GenerateWaveform.xaml
    /// </summary>
    public partial class GenerateWaveform : UserControl
    {
        public GenerateWaveform()
        {
            InitializeComponent();
        }
    }
}
