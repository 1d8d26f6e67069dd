using System.Windows;
using VisualOperationsEditor.ViewModel;

namespace VisualOperationsEditor.Views
{
    public partial class LoadWaveformOptions : Window
    {
        public LoadWaveformOptions()
        {
            // The XAML sets the LoadWaveformOptionsViewModel, whose CloseWindow event closes this window.
            InitializeComponent();
            (this.DataContext as LoadWaveformOptionsViewModel).CloseWindow += new System.EventHandler(CloseView);
        }

        private void CloseView(object sender, System.EventArgs e)
        {
            this.Close();
        }
    }
}
