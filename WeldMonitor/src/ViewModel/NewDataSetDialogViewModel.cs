/*
 * View model for a dialog where the user enters a new data set name into SelectedDataSetName. OK
 * only raises CloseWindow and leaves the entered name for whoever reads it afterwards. Cancel
 * first resets the name to an empty string, so an empty name after closing marks a cancelled
 * dialog. Nothing in this class fills DataSetList, which starts empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.ViewModel;


namespace WeldMonitor.ViewModel
{
    class NewDataSetDialogViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Only creates the commands; unlike the other dialogs it reads nothing from the database.
        /// </summary>
        public NewDataSetDialogViewModel()
        {
            CreateOKClickCommand();
            CreateCancelClickCommand();
        }


        /// <summary>
        /// Enables the view window to close itself.
        /// </summary>
        public event EventHandler CloseWindow;

        /// <summary>
        /// The DataSets shown in the view.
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
        /// The DataSet name that is currently entered in the view.
        /// </summary>
        public String SelectedDataSetName
        {
            get
            {
                return selectedDataSetName;
            }
            set
            {
                selectedDataSetName = value; 
                OnPropertyChanged("SelectedDataSetName");
            }
        }
        /// <summary>
        /// Starts null, not empty, so OK pressed before anything is typed leaves null, while Cancel
        /// leaves "".
        /// </summary>
        private string selectedDataSetName;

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
        /// No copying or checking of the name happens here; the entered value stays in
        /// SelectedDataSetName.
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
        /// The name is reset before CloseWindow is raised, so close handlers already see the empty
        /// value.
        /// </summary>
        private void CancelClick()
        {
            SelectedDataSetName = string.Empty;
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
