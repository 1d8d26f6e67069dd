/*
 * Backs a modal dialog that picks the waveform range for an integration: either all waveform data,
 * or a start and end time. UseAllWaveformData drives OptionsVisibility, which hides the range
 * inputs whenever all data is used. Save clears Canceled and raises CloseWindow, and Cancel only
 * raises CloseWindow, so Canceled, which starts true, tells the caller after closing whether to
 * apply StartTime and EndTime.
 */
using System.ComponentModel;
using System.Windows.Input;
using WeldMonitorCommonClasses.ViewModel;
using WeldMonitorCommonClasses.Model;
using System;
using System.Windows;

namespace VisualOperationsEditor.ViewModel
{
    class IntegrationOptionsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// True unless SaveCommand runs, so closing the window any other way counts as canceled.
        /// </summary>
        public bool Canceled { get; set; } = true;
        public event EventHandler CloseWindow;

        #region AllWaveform
        private bool useAllWaveformData = true;
        public bool UseAllWaveformData
        {
            get
            {
                return useAllWaveformData;
            }
            set
            {
                useAllWaveformData = value;
                // Setting the property instead of the field also notifies bindings of the
                // visibility; true gives Collapsed, false gives Visible.
                OptionsVisibility = useAllWaveformData ? Visibility.Collapsed : Visibility.Visible;
                OnPropertyChanged("UseAllWaveformData");
            }
        }
        #endregion

        #region StartTime
        /// <summary>
        /// Start and end of the range, used only when UseAllWaveformData is false.
        /// </summary>
        public InputDouble StartTime { get; set; } = new InputDouble();
        #endregion

        #region EndTime
        public InputDouble EndTime { get; set; } = new InputDouble();
        #endregion

        #region OptionsVisibility
        /// <summary>
        /// Collapsed matches the default useAllWaveformData of true, since the initializer bypasses
        /// the setter.
        /// </summary>
        private Visibility optionsVisibility = Visibility.Collapsed;
        public Visibility OptionsVisibility
        {
            get
            {
                return optionsVisibility;
            }
            set
            {
                optionsVisibility = value;
                OnPropertyChanged("OptionsVisibility");
            }
        }
        #endregion

        /// <summary>
        /// Both commands are built here so they exist before the view binds to them.
        /// </summary>
        public IntegrationOptionsViewModel()
        {
            CreateSaveCommand();
            CreateCancelCommand();
        }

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
            // The flag must change before CloseWindow, because the dialog's caller reads it once
            // the window has closed.
            Canceled = false;
            CloseWindow(this, EventArgs.Empty);
        }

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

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String name)
        {
            // The local copy guards against the event becoming null after the null check.
            PropertyChangedEventHandler handlr = PropertyChanged;
            if (handlr != null)
            {
                handlr(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
