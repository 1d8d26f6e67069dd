/*
 * Wraps a Syncfusion grid of WaveformSelector rows and keeps its WaveformSelectorGridViewModel,
 * taken from DataContext, in step with what the grid shows. The check-box handlers set or clear
 * Selected on the records in the grid's current view. Each filter change rebuilds the view model's
 * GridFilteredWaveforms list and then raises GridFilterChanged, which the Loaded handler wires to
 * the view model's FilterChanged. Filter and sort state is saved into a memory stream held by the
 * view model and is reapplied on the grid's dispatcher after the grid loads.
 */
using Syncfusion.UI.Xaml.Grid;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.ViewModel;

namespace WeldMonitorCommonClasses.Views
{
    public partial class WaveformSelectorGrid : UserControl
    {
        public WaveformSelectorGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marks every record in the grid's current view as selected, which is the same set
        /// GetDisplayedRecords treats as displayed, then refreshes the view so the rows redraw.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // This guards against the handler running before the grid field is assigned, for
            // example while InitializeComponent is still running.
            if (dataGrid != null)
            {
                var records = dataGrid.View.Records;
                foreach (var it in records)
                {
                    (it.Data as Model.WaveformSelector).Selected = true;
                }
                dataGrid.View.Refresh();
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (dataGrid != null)
            {
                var records = dataGrid.View.Records;
                foreach (var it in records)
                {
                    (it.Data as Model.WaveformSelector).Selected = false;
                }
                dataGrid.View.Refresh();
            }
        }

        /// <summary>
        /// Writes only filtering and sorting into a new stream and gives it to the view model,
        /// replacing any state saved earlier. Because the stream's position is not reset here,
        /// RestoreGrid seeks back to the start before reading.
        /// </summary>
        public void SaveGrid()
        {
            MemoryStream savedFiltersAndSortsLocal = new MemoryStream();
            SerializationOptions serializationOptions = new SerializationOptions()
            {
                SerializeCaptionSummary = false,
                SerializeColumns = false,
                SerializeDetailsViewDefinition = false,
                SerializeGrouping = false,
                SerializeGroupSummaries = false,
                SerializeStackedHeaders = false,
                SerializeTableSummaries = false,
                SerializeUnBoundRows = false,
                SerializeFiltering = true,
                SerializeSorting = true
            };
            dataGrid.Serialize(savedFiltersAndSortsLocal, serializationOptions);
            (DataContext as WaveformSelectorGridViewModel).SavedFiltersAndSorts = savedFiltersAndSortsLocal;
        }

        public void RestoreGrid()
        {
            // dataGrid_Loaded calls this method from a thread-pool task, so the work is marshalled
            // onto the grid's dispatcher, and Invoke blocks that task until the restore finishes.
            dataGrid.Dispatcher.Invoke(

                       new Action(
                           delegate
                           {
                               // When nothing was saved, or the saved stream is empty, the grid
                               // keeps whatever filters and sorts it already has.
                               if ((DataContext as WaveformSelectorGridViewModel).SavedFiltersAndSorts != null)
                               {
                                   if ((DataContext as WaveformSelectorGridViewModel).SavedFiltersAndSorts.Length != 0)
                                   {
                                       DeserializationOptions deserializationOptions = new DeserializationOptions()
                                       {
                                           DeserializeCaptionSummary = false,
                                           DeserializeColumns = false,
                                           DeserializeDetailsViewDefinition = false,
                                           DeserializeGrouping = false,
                                           DeserializeGroupSummaries = false,
                                           DeserializeStackedHeaders = false,
                                           DeserializeTableSummaries = false,
                                           DeserializeUnBoundRows = false,
                                           DeserializeFiltering = true,
                                           DeserializeSorting = true
                                       };
                                       (DataContext as WaveformSelectorGridViewModel).SavedFiltersAndSorts.Seek(0, System.IO.SeekOrigin.Begin);
                                       // Columns, grouping and summaries are left as they are;
                                       // only the filtering and sorting that SaveGrid wrote are
                                       // read back.
                                       dataGrid.Deserialize((DataContext as WaveformSelectorGridViewModel).SavedFiltersAndSorts, deserializationOptions);
                                   }
                               }
                           })
                       );
        }
        /// <summary>
        /// This event is raised after GridFilteredWaveforms has been rebuilt, so subscribers see
        /// the new list. The sender passed on is the grid, not this control.
        /// </summary>
        public event EventHandler GridFilterChanged;
        private void dataGrid_FilterChanged(object sender, GridFilterEventArgs e)
        {
            GetDisplayedRecords();
            GridFilterChanged?.Invoke(sender, e);
        }


        /// <summary>
        /// Clears the view model's list and refills it from the grid's current view records, so the
        /// list follows the grid's filtering and its row order.
        /// </summary>
        public void GetDisplayedRecords()
        {
            (this.DataContext as WaveformSelectorGridViewModel).GridFilteredWaveforms.Clear();
            foreach (var item in dataGrid.View.Records)
            {
                Model.WaveformSelector row = item.Data as Model.WaveformSelector;
                (this.DataContext as WaveformSelectorGridViewModel).GridFilteredWaveforms.Add(row);
            }
        }

        /// <summary>
        /// The handler is hooked up on Loaded rather than in the constructor, and DataContext must
        /// be a WaveformSelectorGridViewModel by this point.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.GridFilterChanged += (this.DataContext as WaveformSelectorGridViewModel).FilterChanged;
        }

        private void dataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            WaveformSelectorGridViewModel model = this.DataContext as WaveformSelectorGridViewModel;
            // Only columns the grid does not already contain are added, so a second Loaded does
            // not create duplicates.
            foreach (GridTextColumn col in model.UserDefinedPropertyColumns)
            {
                if (!this.dataGrid.Columns.Contains(col))
                    this.dataGrid.Columns.Add(col);
            }


            // The task is not awaited. Its dispatcher Invoke can only run once the UI thread is
            // free, that is, after this handler returns, so the columns added above are already in
            // place.
            var restoreTask = Task.Factory.StartNew(() => {
                RestoreGrid();
            });
        }
    }
}
