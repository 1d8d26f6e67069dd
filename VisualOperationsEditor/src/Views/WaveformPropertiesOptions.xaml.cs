/*
 * Code-behind for a window that closes itself when its WaveformPropertiesOptionsViewModel raises
 * CloseWindow, so the view model can end the dialog without referencing the view.
 */
namespace VisualOperationsEditor.Views
{
    using System.Windows;
    using VisualOperationsEditor.ViewModel;

    public partial class WaveformPropertiesOptions : Window
    {
        public WaveformPropertiesOptions()
        {
            this.InitializeComponent();
            ((WaveformPropertiesOptionsViewModel)this.DataContext).CloseWindow += this.CloseView;
        }

        private void CloseView(object sender, System.EventArgs e)
        {
            this.Close();
        }
    }
}
