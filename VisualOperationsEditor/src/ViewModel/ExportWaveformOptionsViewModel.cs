/*
 * Backs the export-waveform options dialog. It holds the values shown for editing: the
 * SpecifyAtRuntime flag, the folder, the base file name and a file type of CSV or Excel. Each
 * property raises PropertyChanged so bound controls refresh. The opener copies its current
 * settings into the properties, shows the dialog, and reads them back only when Canceled is false.
 * Browse fills the folder and name from a file picker. Save clears Canceled and raises
 * CloseWindow, while Cancel raises CloseWindow and leaves Canceled true.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using WeldMonitorCommonClasses.ViewModel;
using Visibility = System.Windows.Visibility;

namespace VisualOperationsEditor.ViewModel
{
    internal class ExportWaveformOptionsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by both Save and Cancel so the dialog can be closed; Canceled is what tells the
        /// two outcomes apart.
        /// </summary>
        public event EventHandler CloseWindow;

        private bool specifyAtRuntime = false;
        public bool SpecifyAtRuntime
        {
            get
            {
                return specifyAtRuntime;
            }
            set
            {
                // Each assignment also sets RefLimitsVisibility: true collapses it and false makes
                // it visible. The visibility follows this flag only once this setter has run, and
                // ExportWaveformViewModel assigns the flag before showing the dialog.
                specifyAtRuntime = value;
                if (specifyAtRuntime)
                {
                    RefLimitsVisibility = Visibility.Collapsed;
                }
                else
                {
                    RefLimitsVisibility = Visibility.Visible;
                }
                OnPropertyChanged("SpecifyAtRuntime");
            }
        }

        /// <summary>
        /// The constructor fills this with "CSV" and "Excel"; SelectedFileType starts as "CSV", the
        /// first entry.
        /// </summary>
        public ObservableCollection<string> FileTypes { get; set; }

        private string selectedFileType = "CSV";
        public string SelectedFileType
        {
            get
            {
                return selectedFileType;
            }
            set
            {
                selectedFileType = value;
                OnPropertyChanged("SelectedFileType");
            }
        }

        private Visibility refLimitsVisibility = Visibility.Collapsed;
        public Visibility RefLimitsVisibility
        {
            get
            {
                return refLimitsVisibility;
            }
            set
            {
                refLimitsVisibility = value;
                OnPropertyChanged("RefLimitsVisibility");
            }
        }

        private string exportFileFolder;
        public string ExportFileFolder
        {
            get
            {
                return exportFileFolder;
            }
            set
            {
                exportFileFolder = value;
                OnPropertyChanged("ExportFileFolder");
            }
        }

        private string exportFileName;
        public string ExportFileName
        {
            get
            {
                return exportFileName;
            }
            set
            {
                exportFileName = value;
                OnPropertyChanged("ExportFileName");
            }
        }

        /// <summary>
        /// Starts true and only SaveCommandExecute sets it false, so the opener treats any close
        /// that does not go through Save as a cancel.
        /// </summary>
        public bool Canceled { get; set; } = true;

        public ExportWaveformOptionsViewModel()
        {
            FileTypes = new ObservableCollection<string>();
            FileTypes.Add("CSV");
            FileTypes.Add("Excel");

            CreateBrowseCommand();
            CreateSaveCommand();
            CreateCancelCommand();
        }

        public ICommand BrowseCommand { get; internal set; }
        private bool CanExecuteBrowseCommand(object obj)
        {
            return true;
        }

        private void CreateBrowseCommand()
        {
            BrowseCommand = new RelayCommand(new Action<object>(this.BrowseCommandExecute), new Func<object, bool>(this.CanExecuteBrowseCommand));
        }

        private void BrowseCommandExecute(object obj)
        {
            // An open-file dialog with both existence checks turned off lets the user type a name
            // for a file that does not exist yet. Multiselect is off so FileName holds a single
            // path.
            Microsoft.Win32.OpenFileDialog saveFileDialog1 = new Microsoft.Win32.OpenFileDialog();
            saveFileDialog1.CheckFileExists = false;
            saveFileDialog1.CheckPathExists = false;
            saveFileDialog1.Multiselect = false;

            // Seeds the dialog from the current values; empty values leave the dialog's own
            // defaults.
            if (!string.IsNullOrEmpty(ExportFileFolder))
            {
                saveFileDialog1.InitialDirectory = ExportFileFolder;
            }
            if (!string.IsNullOrEmpty(ExportFileName))
            {
                saveFileDialog1.FileName = ExportFileName;
            }

            // ShowDialog returns true only when the user confirms. The path is split into its
            // parts and the extension is dropped, because the type is kept separately in
            // SelectedFileType. For example, picking C:\data\run1.csv gives ExportFileName "run1"
            // and ExportFileFolder "C:\data". If the user cancels, both values stay unchanged.
            if (saveFileDialog1.ShowDialog() == true)
            {
                ExportFileName = Path.GetFileNameWithoutExtension(saveFileDialog1.FileName);
                ExportFileFolder = Path.GetDirectoryName(saveFileDialog1.FileName);
            }
        }

        public ICommand SaveCommand { get; internal set; }
        private bool CanExecuteSaveCommand(object obj)
        {
            return true;
        }

        private void CreateSaveCommand()
        {
            SaveCommand = new RelayCommand(new Action<object>(this.SaveCommandExecute), new Func<object, bool>(this.CanExecuteSaveCommand));
        }

        private void SaveCommandExecute(object obj)
        {
            // Set before the event so the opener sees Canceled false as soon as ShowDialog
            // returns.
            Canceled = false;
            CloseWindow(this, new EventArgs());
        }

        public ICommand CancelCommand { get; internal set; }
        private bool CanExecuteCancelCommand(object obj)
        {
            return true;
        }

        private void CreateCancelCommand()
        {
            CancelCommand = new RelayCommand(new Action<object>(this.CancelCommandExecute), new Func<object, bool>(this.CanExecuteCancelCommand));
        }

        private void CancelCommandExecute(object obj)
        {
            // Canceled keeps its true default, so the opener discards every edit made in the
            // dialog.
            CloseWindow(this, new EventArgs());
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the handler into a local means a listener removed between the check and the
            // call cannot make the call fail.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
