/*
 * Backs the weld monitor options window: it holds the out-of-limits signalling flag, notifies
 * bindings when it is set, and builds OK and Cancel commands in the constructor. OK asks the
 * MainViewModel, when one has been assigned, to save settings and then raises CloseWindow. Cancel
 * only raises CloseWindow, so the view is expected to subscribe to that event before either
 * command runs.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Threading;
using WeldMonitorCommonClasses.ViewModel;

namespace WeldMonitor.ViewModel
{
    class WeldMonitorOptionsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Needed for closing Window
        /// </summary>
        public event EventHandler CloseWindow;

        /// <summary>
        /// Optional link set from outside; OKClick skips saving while it is null.
        /// </summary>
        public MainViewModel MainViewModel { get; set; }

        public WeldMonitorOptionsViewModel()
        {
            CreateOKClickCommand();
            CreateCancelClickCommand();
        }

        private bool signalWeldOutOfLimits;
        public bool SignalWeldOutOfLimits
        {
            get
            {
                return signalWeldOutOfLimits;
            }
            set
            {
                // The change is announced every time, even when the new value equals the old one.
                signalWeldOutOfLimits = value;
                OnPropertyChanged("SignalWeldOutOfLimits");
            }
        }



        public ICommand OKClickCommand { get; internal set; }

        /// <summary>
        /// Always true, so this command never disables the OK button.
        /// </summary>
        private bool CanExecuteOKClickCommand(object obj)
        {
            return true;
        }

        private void CreateOKClickCommand()
        {
            OKClickCommand = new RelayCommand(OKClickCommandExecute, CanExecuteOKClickCommand);
        }

        void OKClickCommandExecute(object obj)
        {
            OKClick();
        }

        private void OKClick()
        {
            // Without an assigned MainViewModel, OK acts like Cancel and only closes.
            if (MainViewModel != null)
            {
                MainViewModel.SaveSettings();
            }

            CloseWindow(this, EventArgs.Empty);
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

        void CancelClickCommandExecute(object obj)
        {
            CancelClick();
        }

        private void CancelClick()
        {
            CloseWindow(this, EventArgs.Empty);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first keeps a handler removed between the check and
            // the call from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
