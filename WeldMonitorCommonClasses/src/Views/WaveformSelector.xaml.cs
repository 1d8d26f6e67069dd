/*
 * Code-behind for a control that checks the dateRange or mostRecent option on a preview mouse-up
 * and passes SaveGrid calls on to its inner waveformSelectorGrid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for WaveformSelector.xaml
    /// </summary>
    public partial class WaveformSelector : UserControl
    {
        public WaveformSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// PreviewMouseUp tunnels, so dateRange is checked before any child element handles the
        /// mouse-up.
        /// </summary>
        private void DateRange_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            dateRange.IsChecked = true;
        }

        /// <summary>
        /// Same as the date range handler, for the mostRecent option.
        /// </summary>
        private void MostRecent_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            mostRecent.IsChecked = true;
        }
        /// <summary>
        /// Public entry point so code holding this control can make the inner grid save without
        /// reaching into its children.
        /// </summary>
        public void SaveGrid()
        {
            this.waveformSelectorGrid.SaveGrid();
        }
    }
}
