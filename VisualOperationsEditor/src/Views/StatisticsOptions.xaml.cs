/*
 * Window that closes itself whenever its view model raises CloseWindow.
 */
using System.Windows;
using VisualOperationsEditor.ViewModel;

namespace VisualOperationsEditor.Views
{
    public partial class StatisticsOptions : Window
    {
        public StatisticsOptions()
        {
            // After this, DataContext must be a StatisticsOptionsViewModel, since the as-cast
            // below is dereferenced without a check.
            InitializeComponent();

            (this.DataContext as StatisticsOptionsViewModel).CloseWindow += new System.EventHandler(CloseView);
        }

        private void CloseView(object sender, System.EventArgs e)
        {
            this.Close();
        }
    }
}
