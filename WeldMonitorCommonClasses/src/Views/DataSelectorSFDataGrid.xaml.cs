/*
 * Code-behind for a window that hosts a Syncfusion SfDataGrid of sample rows backed by a
 * DataSelectorSFDataGridViewModel. The constructor subscribes to the view model's CloseWindow
 * event, so the view model can close the window without a reference to it. When the grid loads,
 * saved grid state held by the view model is rewound and deserialized with its filters. Check-box
 * handlers set or clear Selected on every record in the grid view and then refresh it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Syncfusion.Data;
using Syncfusion.UI.Xaml.Grid;

using WeldMonitorCommonClasses.ViewModel;
using WeldMonitorCommonClasses.Model;

using System.IO;


namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for DataSelectorSFDataGrid.xaml
    /// </summary>
    public partial class DataSelectorSFDataGrid : Window
    {
        public DataSelectorSFDataGrid()
        {
            InitializeComponent();
            ((DataSelectorSFDataGridViewModel)DataContext).CloseWindow += CloseView;
        }

        private void DateRange_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A mouse-up anywhere on the date-range control checks it, not only a click on its
            // box.
            dateRange.IsChecked = true;
        }

        private void MostRecent_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            mostRecent.IsChecked = true;
        }

        private void CloseView(object sender, EventArgs e)
        {
            UIElement win = this;
            // Walks up the visual tree until it finds a Window and closes it. Because this object
            // is itself a Window, the first pass closes it and returns.
            do
            {
                System.Windows.Window window = win as System.Windows.Window;
                if (window != null)
                {
                    window.Close();
                    return;
                }
                win = VisualTreeHelper.GetParent(win) as UIElement;
            } while (win != null);
        }

        private void dataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            GridHeaderCellControl headerCell = dataGrid.GetHeaderCell(dataGrid.Columns[0]);

            DataSelectorSFDataGridViewModel vm = DataContext as DataSelectorSFDataGridViewModel;

            if(vm.SavedDataSelector.ContainsSavedData)
            {
                // Deserialize reads from the stream's current position, so the saved stream is
                // rewound in case an earlier read or write left it at the end.
                vm.SavedDataSelector.SfDataGrid.Seek(0, SeekOrigin.Begin);

                // DeserializeFiltering restores the saved column filters along with the rest of
                // the grid state.
                dataGrid.Deserialize(vm.SavedDataSelector.SfDataGrid, 
                    new DeserializationOptions() { DeserializeFiltering = true });
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The grid field can still be null if this handler fires while the XAML is loading,
            // before the named grid is assigned.
            if (dataGrid != null)
            {
                SampleSelector sampleSelector;

                foreach (RecordEntry record in dataGrid.View.Records)
                {
                    // Each record's Data is expected to be a SampleSelector.
                    sampleSelector = record.Data as SampleSelector;

                    sampleSelector.Selected = true;
                }

                // Refresh makes the grid show the changed Selected values.
                dataGrid.View.Refresh();
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (dataGrid != null)
            {
                SampleSelector sampleSelector;

                foreach (RecordEntry record in dataGrid.View.Records)
                {
                    sampleSelector = record.Data as SampleSelector;

                    sampleSelector.Selected = false;
                }

                dataGrid.View.Refresh();
            }
        }
    }
}
