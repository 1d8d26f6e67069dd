/*
 * View model for a dialog listing the DataSet objects read from the database at construction, with
 * the chosen one held in SelectedDataSet. The view's ListView selection reaches SelectedDataSet
 * through the DataSetSelected handler. OK closes the dialog and keeps the selection. Cancel sets
 * SelectedDataSet to null before raising CloseWindow, so null after closing means either nothing
 * was chosen or the dialog was cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.Model.DataAccess;
using WeldMonitorCommonClasses.ViewModel;


namespace WeldMonitor.ViewModel
{
    class OpenDataSetDialogViewModel : INotifyPropertyChanged
    {
        public OpenDataSetDialogViewModel()
        {
            CreateOKClickCommand();
            CreateCancelClickCommand();

            DataAccessor da = new DataAccessor();
            // GetDataSets returns full DataSet objects; the field is set directly, so no change
            // notification is raised.
            dataSetList = da.GetDataSets();
        }


        /// <summary>
        /// Enables the view window to close itself.
        /// </summary>
        public event EventHandler CloseWindow;

        /// <summary>
        /// All of the DataSets that exist in the database.
        /// </summary>
        public List<DataSet> DataSetList
        {
            get { return dataSetList; }
            set
            {
                dataSetList = value;
                OnPropertyChanged("DataSetList");
            }
        }
        private List<DataSet> dataSetList = new List<DataSet>();

        /// <summary>
        /// The DataSet that is currently selected in the view.
        /// </summary>
        public DataSet SelectedDataSet
        {
            get
            {
                return selectedDataSet;
            }
            set
            {
                selectedDataSet = value;
                OnPropertyChanged("SelectedDataSet");
            }
        }
        /// <summary>
        /// Null until the user picks an entry.
        /// </summary>
        private DataSet selectedDataSet;

        /// <summary>
        /// Meant for a SelectionChanged event. The direct cast throws InvalidCastException if the
        /// sender is not a ListView. The "as" cast yields null when the selection is cleared or the
        /// item is not a DataSet.
        /// </summary>
        public void DataSetSelected(object sender, SelectionChangedEventArgs e)
        {
            var box = (ListView) sender;
            SelectedDataSet = box.SelectedItem as DataSet;
        }


        public ICommand OKClickCommand { get; internal set; }
        private bool CanExecuteOKClickCommand(object obj)
        {
            return true;
        }
        private void CreateOKClickCommand()
        {
            OKClickCommand = new RelayCommand(OKClickCommandExecute, CanExecuteOKClickCommand);
        }
        private void OKClickCommandExecute(object obj)
        {
            OKClick();
        }
        /// <summary>
        /// Leaves SelectedDataSet as it is for the caller to read once the window closes.
        /// </summary>
        private void OKClick()
        {
            CloseWindow?.Invoke(this, EventArgs.Empty);
        }

        public ICommand CancelClickCommand { get; internal set; }
        private bool CanExecuteCancelClickCommand(object obj)
        {
            return true;
        }
        private void CreateCancelClickCommand()
        {
            CancelClickCommand = new RelayCommand(CancelClickCommandExecute, CanExecuteCancelClickCommand);
        }
        private void CancelClickCommandExecute(object obj)
        {
            CancelClick();
        }
        /// <summary>
        /// Clearing comes first, so handlers of CloseWindow already see null.
        /// </summary>
        private void CancelClick()
        {
            SelectedDataSet = null;
            CloseWindow?.Invoke(this, EventArgs.Empty);
        }


        #region - INotifyPropertyChanged implementation -

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion - INotifyPropertyChanged implementation -
    }
}
