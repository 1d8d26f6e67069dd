/*
 * Backs a Syncfusion grid of WaveformProperty rows with context menu commands that add blank rows.
 * The constructor creates the commands for inserting above a row, below a row and at the top. The
 * row commands pass their parameter to GetRowIndex, which accepts either the grid's
 * GridRecordContextMenuInfo or the record itself and finds its position in WaveformProperties.
 * Inserting into the ObservableCollection is what updates the bound grid.
 */
using System;using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Syncfusion.UI.Xaml.Grid;
using System.ComponentModel;
using WeldMonitorCommonClasses.Model;

namespace WeldMonitorCommonClasses.ViewModel
{ 
    public class WaveformPropertiesDataGridViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Collapsed by default, so the grid's delete menu item starts hidden.
        /// </summary>
        private Visibility deleteMenuItemVisible = Visibility.Collapsed;
        public Visibility DeleteMenuItemVisible
        {
            get { return deleteMenuItemVisible; }
            set
            {
                deleteMenuItemVisible = value;
                OnPropertyChanged("DeleteMenuItemVisible");
            }
        }

        #region Properties

        /// <summary>
        /// Starts empty; unlike the segments grid, nothing here adds a placeholder row.
        /// </summary>
        public ObservableCollection<WaveformProperty> WaveformProperties { get; set; } = new ObservableCollection<WaveformProperty>();
        
        #endregion Properties

        public WaveformPropertiesDataGridViewModel()
        {
            CreateInsertRowAboveCommand();
            CreateInsertRowBelowCommand();
            CreateInsertRowBelowHeaderCommand();
        }

        #region Commmands

        #region DeleteRowCommand
        public ICommand DeleteRowCommand
        { 
            get; 
            internal set;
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
            // A null index, from a null parameter or a null record, leaves the collection
            // unchanged.
            int? rowIndex = GetRowIndex<WaveformProperty>(obj, WaveformProperties);
            if (rowIndex != null)
            {
                // Inserting at the clicked row's index pushes that row down: rows [A, B, C] with B
                // clicked give index 1 and become [A, new, B, C].
                WaveformProperties.Insert((int)rowIndex, new WaveformProperty());
            }
        }

        #endregion InsertRowAboveCommand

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
            int? rowIndex = GetRowIndex<WaveformProperty>(obj, WaveformProperties);
            if (rowIndex != null)
            {
                // Inserting one past the clicked index places the new row after it: with B clicked
                // in [A, B, C], the insert is at 2, giving [A, B, new, C].
                WaveformProperties.Insert((int)rowIndex + 1, new WaveformProperty());
            }
        }

        #endregion InsertRowBelowCommand

        #region InsertRowBelowHeaderCommand
        public ICommand InsertRowBelowHeaderCommand
        {
            get;
            internal set;
        }
        private bool CanExecuteInsertRowBelowHeaderCommand(object obj)
        {
            return true;
        }

        private void CreateInsertRowBelowHeaderCommand()
        {
            InsertRowBelowHeaderCommand = new RelayCommand(InsertRowBelowHeaderCommandExecute, CanExecuteInsertRowBelowHeaderCommand);
        }
        private void InsertRowBelowHeaderCommandExecute(object obj)
        {
            // Ignores the parameter and always inserts at position 0, so it also works when the
            // grid has no rows to click.
            WaveformProperties.Insert(0, new WaveformProperty());
        }

        #endregion InsertRowBelowHeaderCommand


        /// <summary>
        /// Unwraps the Record of a GridRecordContextMenuInfo; otherwise it casts the parameter
        /// itself to T, which throws InvalidCastException for any other non-null type. It returns
        /// null only when no record is found, and a record that is not in oc yields IndexOf's -1.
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
       
        #endregion Commands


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
