/*
 * Code-behind for a control whose UserControl_Loaded handler connects its
 * WaveformPropertiesEntryViewModel to the PropertyValueDataGridViewModel of the inner wmDataGrid3
 * and then calls the view model's Loaded method.
 */
using System.Windows;
using System.Windows.Controls;
using WeldMonitorCommonClasses.Views;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for WaveformPropertiesEntry.xaml
    /// </summary>
    public partial class WaveformPropertiesEntry : UserControl
    {
        public WaveformPropertiesEntry()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The grid's view model is assigned to WMDGViewModel before Loaded() is called; if
        /// DataContext is not a WaveformPropertiesEntryViewModel, the as-cast yields null and both
        /// calls throw.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            object woke = wmDataGrid3.DataContext;

            (this.DataContext as ViewModel.WaveformPropertiesEntryViewModel).WMDGViewModel = this.wmDataGrid3.DataContext as ViewModel.PropertyValueDataGridViewModel;

            (this.DataContext as ViewModel.WaveformPropertiesEntryViewModel).Loaded();

        }
    }
}
