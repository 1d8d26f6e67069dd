/*
 * Holds the state of a save-waveform options dialog: a waveform id, whether that id is given at
 * runtime, and the ReadFromKvp flag with its KvpKey. Save and Cancel both raise CloseWindow, but
 * only Save clears Canceled. The caller therefore reads these properties after the dialog closes
 * and uses them only when Canceled is false.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;

using WeldMonitorCommonClasses.ViewModel;

namespace VisualOperationsEditor.ViewModel
{
    class SaveWaveformOptionsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Both commands raise this without a null check, so a listener must be attached before
        /// either command runs.
        /// </summary>
        public event EventHandler CloseWindow;

        private bool specifyIdAtRuntime = false;
        /// <summary>
        /// Starts Collapsed and changes only when SpecifyIdAtRuntime is assigned.
        /// </summary>
        private Visibility refLimitsVisibility = Visibility.Collapsed;

        /// <summary>
        /// Stays true unless SaveCommand runs, so closing the dialog any other way counts as
        /// canceled.
        /// </summary>
        public bool Canceled { get; set; } = true;

        public SaveWaveformOptionsViewModel() 
        {
            CreateSaveCommand();
            CreateCancelCommand();
        }

        public bool SpecifyIdAtRuntime
        {
            get
            {
                return specifyIdAtRuntime;
            }
            set
            {
                specifyIdAtRuntime = value;
                // Setting runtime ids to true collapses whatever binds RefLimitsVisibility, and
                // setting them to false shows it. That notification is raised before the one for
                // SpecifyIdAtRuntime.
                if (specifyIdAtRuntime)
                {
                    RefLimitsVisibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    RefLimitsVisibility = System.Windows.Visibility.Visible;
                }
                OnPropertyChanged("SpecifyIdAtRuntime");
            }
        }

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

        private string waveformId;
        public string WaveformId
        {
            get
            {
                return waveformId;
            }
            set
            {
                // Each setter here raises PropertyChanged even when the value is unchanged.
                waveformId = value;
                OnPropertyChanged("WaveformId");
            }
        }

        private bool readFromKvp;
        public bool ReadFromKvp
        {
            get
            {
                return readFromKvp;
            }
            set
            {
                readFromKvp = value;
                OnPropertyChanged("ReadFromKvp");
            }
        }
        
        private string kvpKey;
        public string KvpKey
        {
            get
            {
                return kvpKey;
            }
            set
            {
                kvpKey = value;
                OnPropertyChanged("KvpKey");
            }
        }
        
        #region Save
        public ICommand SaveCommand { get; internal set; }

        private bool CanExecuteSaveCommand(object obj)
        {
            return true;
        }
        private void CreateSaveCommand()
        {
            SaveCommand = new RelayCommand(SaveCommandExecute, CanExecuteSaveCommand);
        }
        private void SaveCommandExecute(object obj)
        {
            Canceled = false;
            CloseWindow(this, EventArgs.Empty);
        }
        #endregion Save

        #region Close
        public ICommand CancelCommand { get; internal set; }

        private bool CanExecuteCancelCommand(object obj)
        {
            return true;
        }
        private void CreateCancelCommand()
        {
            CancelCommand = new RelayCommand(CancelCommandExecute, CanExecuteCancelCommand);
        }
        private void CancelCommandExecute(object obj)
        {
            CloseWindow(this, EventArgs.Empty);
        }

        #endregion Close

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
