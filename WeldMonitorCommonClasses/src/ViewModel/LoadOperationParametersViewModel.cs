/*
 * Backs a dialog that loads operation parameters from an Excel workbook into
 * OperationParameterRepository. Browse fills FileName from an open dialog, and OK stays disabled
 * until FileName is non-empty. OK then passes the path to LoadOperationParameters and closes the
 * window only if that call returns without throwing. An exception is shown in a message box and
 * the dialog stays open, so another file can be picked. Cancel closes without loading.
 */
using System;
using System.ComponentModel;
using Microsoft.Win32;
using WeldMonitorCommonClasses.Model;

namespace WeldMonitorCommonClasses.ViewModel
{
    /// <summary>
    /// Picks an Excel file of operation parameters and loads it into OperationParameterRepository
    /// (one sequence number per row).
    /// </summary>
    public class LoadOperationParametersViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The view subscribes to this to close itself. It is raised with no null check, so a
        /// handler must be attached before OK or Cancel can run.
        /// </summary>
        public event EventHandler CloseWindow;

        private string fileName = "";
        public string FileName
        {
            get { return fileName; }
            set
            {
                fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        public LoadOperationParametersViewModel()
        {
            BrowseButtonClick = new RelayCommand(BrowseButtonClickExecute, obj => true);
            OKButtonClick = new RelayCommand(OKButtonClickExecute, obj => !string.IsNullOrEmpty(FileName));
            CancelButtonClick = new RelayCommand(obj => CloseWindow(this, EventArgs.Empty), obj => true);
        }

        public System.Windows.Input.ICommand BrowseButtonClick { get; internal set; }
        private void BrowseButtonClickExecute(object obj)
        {
            // Both extensions sit in one filter entry, so .xlsx and .xls files are listed
            // together. Cancelling the dialog leaves FileName as it was.
            var dialog = new OpenFileDialog { Filter = "Excel files (*.xlsx;*.xls)|*.xlsx;*.xls" };
            if (dialog.ShowDialog() == true)
            {
                FileName = dialog.FileName;
            }
        }

        public System.Windows.Input.ICommand OKButtonClick { get; internal set; }
        private void OKButtonClickExecute(object obj)
        {
            try
            {
                OperationParameterRepository.LoadOperationParameters(FileName);
            }
            catch (Exception ex)
            {
                // The error is shown and the method returns early, so CloseWindow is skipped and
                // the user can correct the path and retry.
                System.Windows.MessageBox.Show(ex.Message, "Load operation parameters");
                return;
            }
            CloseWindow(this, EventArgs.Empty);
        }

        public System.Windows.Input.ICommand CancelButtonClick { get; internal set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
