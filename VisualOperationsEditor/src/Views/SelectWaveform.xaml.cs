using System.Windows.Controls;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for SelectWaveform.xaml
    /// </summary>
    public partial class SelectWaveform : UserControl
    {
        public SelectWaveform()
        {
            InitializeComponent();
        }
    }
}
