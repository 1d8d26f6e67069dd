/*
 * View model for a dialog that lists the names of existing data sets, read from the database when
 * it is built, and lets the user pick one or type a name. Picking an entry copies it into
 * DataSetName. OK writes DataSetName into Mvm.WeldMonitorState, and Cancel writes an empty string
 * there instead. Both then raise CloseWindow so the view can close itself. Mvm has to be set
 * before either command runs for the result to reach the main view model; if it is null the dialog
 * just closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.Model.DataAccess;
using WeldMonitorCommonClasses.ViewModel;


namespace WeldMonitor.ViewModel
{
    class DataSetEntryDialogViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Builds both commands, then fills the name list through DataAccessor.GetAllDataSets,
        /// assigning the field directly so no change notification is raised.
        /// </summary>
        public DataSetEntryDialogViewModel()
        {
            CreateOKClickCommand();
            CreateCancelClickCommand();

            DataAccessor da = new DataAccessor();
            dataSetList = da.GetAllDataSets();
        }


        /// <summary>
        /// Enables the view window to close itself.
        /// </summary>
        public event EventHandler CloseWindow;

        /// <summary>
        /// All of the names of existing data sets in the database.
        /// </summary>
        public List<string> DataSetList
        {
            get { return dataSetList; }
            set
            {
                dataSetList = value;
                OnPropertyChanged("DataSetList");
            }
        }
        /// <summary>
        /// Starts as an empty list rather than null, so bindings see no entries until the list is
        /// assigned.
        /// </summary>
        private List<string> dataSetList = new List<string>();

        /// <summary>
        /// The data set entry that is currently selected in the view.
        /// </summary>
        public string SelectedDataSetName
        {
            get
            {
                return selectedDataSetName;
            }
            set
            {
                // Selecting an entry overwrites any typed name. For example, typed text "Run1"
                // followed by selecting "Run2" leaves DataSetName as "Run2". Typing afterwards
                // changes DataSetName but leaves the selection as it was.
                selectedDataSetName = value;
                DataSetName = selectedDataSetName;
                OnPropertyChanged("SelectedDataSetName");
            }
        }
        private string selectedDataSetName = "";


        /// <summary>
        /// Receives the dialog's result in OKClick and CancelClick; null is tolerated.
        /// </summary>
        public MainViewModel Mvm { get; set; }

        private string dataSetName = "";
        public string DataSetName
        {
            get { return dataSetName; }
            set
            {
                dataSetName = value; 
                OnPropertyChanged("DataSetName");
            }
        }

        public ICommand OKClickCommand { get; internal set; }
        /// <summary>
        /// Always true, so the OK button is never disabled.
        /// </summary>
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
        /// Copies DataSetName as it stands, empty or not, before closing.
        /// </summary>
        private void OKClick()
        {
            if (Mvm != null)
                Mvm.WeldMonitorState.DataSetName = DataSetName;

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
        /// Clears the state's DataSetName to "" so the caller sees no name after a cancel.
        /// </summary>
        private void CancelClick()
        {
            if (Mvm != null)
                Mvm.WeldMonitorState.DataSetName = "";
            CloseWindow?.Invoke(this, EventArgs.Empty);
        }


        #region - INotifyPropertyChanged implementation -

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional call makes this a no-op when nothing has subscribed.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion - INotifyPropertyChanged implementation -
    }
}
