/*
 * Window that closes when its view model raises CloseWindow, and passes its own Closed event to
 * the view model's OnWindowClosed.
 */
using System.Windows;
using VisualOperationsEditor.ViewModel;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for ReadDataOptions.xaml
    /// </summary>
    public partial class ReadDataOptions : Window
    {
        public ReadDataOptions()
        {
            InitializeComponent();
            (this.DataContext as ReadDataOptionsViewModel).CloseWindow += new System.EventHandler(CloseView);
            // Closed also fires when the user closes the window directly, not only through
            // CloseView.
            this.Closed += (this.DataContext as ReadDataOptionsViewModel).OnWindowClosed; 
        }

        private void CloseView(object sender, System.EventArgs e)
        {
            this.Close();
        }
    }
}
