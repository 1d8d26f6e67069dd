/*
 * Backs a modal dialog that picks the waveform range for a derivative: either all waveform data,
 * or a start and end time. Checking or clearing the all-data option shows or hides the range
 * inputs. Canceled starts true; Save sets it false and then raises CloseWindow, while Cancel only
 * raises CloseWindow, so the caller reads Canceled after the window closes to tell the two apart.
 */
using System.ComponentModel;
using System.Windows.Input;
using WeldMonitorCommonClasses.ViewModel;
using WeldMonitorCommonClasses.Model;
using System;
using System.Windows;

namespace VisualOperationsEditor.ViewModel
{
    internal class DerivativeOptionsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to true, so any close other than through SaveCommand reports the dialog as
        /// canceled.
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
                // Goes through the OptionsVisibility property rather than its field, so a change
                // notification fires for it too; for example, false gives Visible and the start
                // and end inputs appear.
                OptionsVisibility = useAllWaveformData ? Visibility.Collapsed : Visibility.Visible;
                OnPropertyChanged("UseAllWaveformData");
            }
        }
        #endregion

        #region StartTime
        /// <summary>
        /// Range inputs, shown only while OptionsVisibility is Visible, that is while
        /// UseAllWaveformData is false.
        /// </summary>
        public InputDouble StartTime { get; set; } = new InputDouble();
        #endregion

        #region EndTime
        public InputDouble EndTime { get; set; } = new InputDouble();
        #endregion

        #region OptionsVisibility
        /// <summary>
        /// Starts Collapsed to match useAllWaveformData's default of true, since field initializers
        /// do not run the UseAllWaveformData setter.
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

        public DerivativeOptionsViewModel()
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
            // Canceled is cleared before CloseWindow is raised, so code that runs once the window
            // closes sees the save.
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
            // Copying the handler to a local keeps it from turning null between the check and the
            // call if a subscriber detaches.
            PropertyChangedEventHandler handlr = PropertyChanged;
            if (handlr != null)
            {
                handlr(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
