/*
 * Window that closes itself whenever its view model raises CloseWindow, through the CloseView
 * handler the constructor subscribes.
 */
using System.Windows;
using System.Windows.Controls;
using VisualOperationsEditor.ViewModel;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for SetVariableOptions.xaml
    /// </summary>
    public partial class SetVariableOptions : Window
    {
        public SetVariableOptions()
        {
            // DataContext must be a SetVariableOptionsViewModel once this returns, because the
            // as-cast below is used unchecked.
            InitializeComponent();
            (this.DataContext as SetVariableOptionsViewModel).CloseWindow += new System.EventHandler(CloseView);
        }

        private void CloseView(object sender, System.EventArgs e)
        {
            this.Close();
        }
    }
}
