/*
 * Backs a save-reference-limits dialog with OK and Cancel commands, which the constructor builds.
 * Each command records the choice in OkSelected and raises CloseWindow, so the owner reads
 * OkSelected after the window closes.
 */
using System;
using System.Windows.Input;

namespace WeldMonitorCommonClasses.ViewModel
{
    public class SaveReferenceLimitsDialogv1ViewModel : SaveReferenceLimitsViewModel
    {
        #region Events

        /// <summary>
        /// Raised without a null check, so the view must subscribe before either command can run.
        /// </summary>
        public event EventHandler CloseWindow;

        #endregion Events

        #region Properties

        /// <summary>
        /// False until OK runs; Cancel sets it back to false.
        /// </summary>
        public bool OkSelected
        {
            get; set;
        }

        #endregion Properties


        #region Constructors

        public SaveReferenceLimitsDialogv1ViewModel() : base()
        {
            CreateOKButtonClick();
            CreateCancelButtonClick();
        }

        #endregion Constructors

        #region Commands

        public ICommand OKButtonClick
        {
            get; internal set;
        }

        private bool CanExecuteOKButtonClick(object obj)
        {
            return true;
        }

        private void CreateOKButtonClick()
        {
            OKButtonClick = new RelayCommand(OKButtonClickExecute, CanExecuteOKButtonClick);
        }

        /// <summary>
        /// Sets OkSelected before raising the event, so handlers already see the choice.
        /// </summary>
        private void OKButtonClickExecute(object obj)
        {
            OkSelected = true;
            CloseWindow(this, EventArgs.Empty);
        }

        public ICommand CancelButtonClick
        {
            get; internal set;
        }

        private bool CanExecuteCancelButtonClick(object obj)
        {
            return true;
        }

        private void CreateCancelButtonClick()
        {
            CancelButtonClick = new RelayCommand(CancelButtonClickExecute, CanExecuteCancelButtonClick);
        }

        private void CancelButtonClickExecute(object obj)
        {
            OkSelected = false;
            CloseWindow(this, EventArgs.Empty);
        }

        #endregion Commands
    }
}
