/*
 * Uses the same OK/Cancel pattern as the info dialog, on top of the property-value entry in
 * WaveformPropertiesEntryViewModel. Each command stores the pressed button in OkSelected and
 * raises CloseWindow, and the owner checks OkSelected once the window has closed.
 */
using System;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.Model.DataAccess;

namespace WeldMonitorCommonClasses.ViewModel
{
    public class WaveformPropertiesDialogViewModel : WaveformPropertiesEntryViewModel
    {
        public bool OkSelected
        { 
            get;
            set;
        } = false;

        public event EventHandler CloseWindow;

        /// <summary>
        /// The base constructor runs first, so the property values are loaded from the database
        /// before the commands exist.
        /// </summary>
        public WaveformPropertiesDialogViewModel():base()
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
            // The event is invoked directly, so a CloseWindow handler has to be attached before
            // the button is usable.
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
            OkSelected = false;
            CloseWindow(this, EventArgs.Empty);
        }
    }
}
