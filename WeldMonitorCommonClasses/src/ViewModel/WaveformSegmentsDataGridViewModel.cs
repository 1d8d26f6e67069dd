/*
 * Backs a Syncfusion grid of WaveformSegment rows with context menu commands to delete a row or
 * insert a blank one above or below it. Each row command passes its parameter to GetRowIndex,
 * which takes either the grid's GridRecordContextMenuInfo or the record itself and finds its
 * position in WaveformSegments. The constructor and the delete command each leave at least one
 * segment, adding an all-zero one when the collection has no rows.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Syncfusion.UI.Xaml.Grid;
using System.ComponentModel;
using WeldMonitorCommonClasses.Model;

namespace WeldMonitorCommonClasses.ViewModel
{
    public class WaveformSegmentsDataGridViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Visible by default, so the delete entry is offered from the start.
        /// </summary>
        private Visibility deleteMenuItemVisible = Visibility.Visible;
        public Visibility DeleteMenuItemVisible
        {
            get { return deleteMenuItemVisible; }
            set
            {
                deleteMenuItemVisible = value;
                OnPropertyChanged("DeleteMenuItemVisible");
            }
        }

        public ObservableCollection<WaveformSegment> WaveformSegments { get; set; } = new ObservableCollection<WaveformSegment>();

        public WaveformSegmentsDataGridViewModel()
        {
            CreateDeleteRowCommand();
            CreateInsertRowAboveCommand();
            CreateInsertRowBelowCommand();
            
            // The collection is still empty at this point, so construction always leaves one
            // all-zero segment for the grid to show.
            if (WaveformSegments.Count == 0)
            {
                WaveformSegments.Add(new WaveformSegment { StartTime = 0, EndTime = 0, StartValue = 0, EndValue = 0 });
            }
        }



        #region DeleteRowCommand
        public ICommand DeleteRowCommand
        {
            get;
            internal set;
        }
        private bool CanExecuteDeleteRowCommand(object obj)
        {
            return true;
        }

        private void CreateDeleteRowCommand()
        {
            DeleteRowCommand = new RelayCommand(DeleteRowCommandExecute, CanExecuteDeleteRowCommand);
        }
        private void DeleteRowCommandExecute(object obj)
        {
            // A null index, from a null parameter or a null record, removes nothing, but the empty
            // check below still runs.
            int? rowIndex = GetRowIndex<WaveformSegment>(obj, WaveformSegments);
            if (rowIndex != null)
            {
                WaveformSegments.RemoveAt((int)rowIndex);
            }
            // Keeps at least one row after a delete: deleting the only segment gives RemoveAt(0)
            // and Count 0, and a fresh all-zero segment takes its place.
            if (WaveformSegments.Count == 0)
            {
                WaveformSegments.Add(new WaveformSegment { StartTime = 0, EndTime = 0, StartValue = 0, EndValue = 0 });
            }
        }

        #endregion

        #region InsertRowAboveCommand
        public ICommand InsertRowAboveCommand
        {
            get;
            internal set;
        }
        private bool CanExecuteInsertRowAboveCommand(object obj)
        {
            return true;
        }

        private void CreateInsertRowAboveCommand()
        {
            InsertRowAboveCommand = new RelayCommand(InsertRowAboveCommandExecute, CanExecuteInsertRowAboveCommand);
        }
        private void InsertRowAboveCommandExecute(object obj)
        {
            int? rowIndex = GetRowIndex<WaveformSegment>(obj, WaveformSegments);
            if (rowIndex != null)
            {
                // Inserting at the clicked index pushes that row down: with the second of three
                // segments clicked, the new one lands at index 1.
                WaveformSegments.Insert((int)rowIndex, new WaveformSegment());
            }
        }

        #endregion

        #region InsertRowBelowCommand
        public ICommand InsertRowBelowCommand
        {
            get;
            internal set;
        }
        private bool CanExecuteInsertRowBelowCommand(object obj)
        {
            return true;
        }

        private void CreateInsertRowBelowCommand()
        {
            InsertRowBelowCommand = new RelayCommand(InsertRowBelowCommandExecute, CanExecuteInsertRowBelowCommand);
        }
        private void InsertRowBelowCommandExecute(object obj)
        {
            int? rowIndex = GetRowIndex<WaveformSegment>(obj, WaveformSegments);
            if (rowIndex != null)
            {
                // Inserting at index + 1 places the new segment directly after the clicked one;
                // clicking the last of three inserts at 3, the end of the list.
                WaveformSegments.Insert((int)rowIndex + 1, new WaveformSegment());
            }
            

        }

        #endregion

        /// <summary>
        /// Unwraps the Record of a GridRecordContextMenuInfo; otherwise it casts the parameter
        /// itself to T, which throws InvalidCastException for any other non-null type. It returns
        /// null only when no record is found, and IndexOf gives -1 for a record not in oc.
        /// </summary>
        private int? GetRowIndex<T>(object obj, ObservableCollection<T> oc)
        {
            int? index = null;

            T record = default(T);
            if (obj is GridRecordContextMenuInfo)
            {
                record = (T)(obj as GridRecordContextMenuInfo).Record;
            }
            else
            {
                record = (T)obj;
            }
            if (record != null)
            {
                // Gets the index of the selected row    
                index = oc.IndexOf(record);
            }
            return index;
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion INotifyPropertyChanged implementation
    }
}
