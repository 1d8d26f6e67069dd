using System.Windows;
using VisualOperationsEditor.ViewModel;

namespace VisualOperationsEditor.Views
{
    public partial class SaveWaveformOptions : Window
    {
        public SaveWaveformOptions()
        {
            // The XAML sets the SaveWaveformOptionsViewModel, whose CloseWindow event closes this window.
            InitializeComponent();
            (this.DataContext as SaveWaveformOptionsViewModel).CloseWindow += new System.EventHandler(CloseView);
        }

        private void CloseView(object sender, System.EventArgs e)
        {
            this.Close();
        }
    }
}
