/*
 * Window that closes itself whenever its view model raises CloseWindow; CloseView is the handler
 * the constructor subscribes.
 */
using System.Windows;
using System.Windows.Controls;
using VisualOperationsEditor.ViewModel;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for SendSerialMessageOptions.xaml
    /// </summary>
    public partial class SendSerialMessageOptions : Window
    {
        public SendSerialMessageOptions()
        {
            // DataContext must be a SendSerialMessageOptionsViewModel once this returns, because
            // the as-cast below is used unchecked.
            InitializeComponent();
            (this.DataContext as SendSerialMessageOptionsViewModel).CloseWindow += new System.EventHandler(CloseView);
        }

        private void CloseView(object sender, System.EventArgs e)
        {
            this.Close();
        }
    }
}
