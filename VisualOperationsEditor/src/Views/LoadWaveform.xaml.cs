using System.Windows.Controls;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for LoadWaveform.xaml
    /// </summary>
    public partial class LoadWaveform : UserControl
    {
        public LoadWaveform()
        {
            InitializeComponent();
        }
    }
}
