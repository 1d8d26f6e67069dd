/*
 * Backs a dialog that edits waveform info through its base class. The OK and Cancel commands
 * record which button was pressed in OkSelected and then raise CloseWindow, so the view closes and
 * its owner reads OkSelected afterwards.
 */
using System;
using WeldMonitorCommonClasses.Model;

namespace WeldMonitorCommonClasses.ViewModel
{
    public class WaveformInfoDialogViewModel : WaveformInfoEntryViewModel
    {
        public bool OkSelected
        {
            get;
            set;
        } = false;

        public event EventHandler CloseWindow;

        public WaveformInfoDialogViewModel() : base()
        {
            CreateOKButtonClick();
            CreateCancelButtonClick();
        }

        public System.Windows.Input.ICommand OKButtonClick { get; internal set; }
        private bool CanExecuteOKButtonClick(object obj)
        { return true; }
        private void CreateOKButtonClick()
        {
            OKButtonClick = new RelayCommand(OKButtonClickExecute, CanExecuteOKButtonClick);
        }
        private void OKButtonClickExecute(object obj)
        {
            OkSelected = true;
            // The event is invoked directly, so the view must attach a CloseWindow handler before
            // this runs.
            CloseWindow(this, EventArgs.Empty);
        }

        public System.Windows.Input.ICommand CancelButtonClick { get; internal set; }
        private bool CanExecuteCancelButtonClick(object obj)
        { return true; }
        private void CreateCancelButtonClick()
        {
            CancelButtonClick = new RelayCommand(CancelButtonClickExecute, CanExecuteCancelButtonClick);
        }
        private void CancelButtonClickExecute(object obj)
        {
            // Cancel sets false explicitly, so a dialog reused after an OK reports the later
            // choice.
            OkSelected = false;
            CloseWindow(this, EventArgs.Empty);
        }
    }
}
