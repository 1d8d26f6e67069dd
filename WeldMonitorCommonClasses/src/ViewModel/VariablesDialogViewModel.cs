using System;

namespace WeldMonitorCommonClasses.ViewModel
{
    /// <summary>
    /// Values the operator enters for the "Enter at runtime" variables (one row per prompt, filled
    /// by VariableRepository); OK closes the dialog.
    /// </summary>
    public class VariablesDialogViewModel : PropertyValueDataGridViewModel
    {
        public event EventHandler CloseWindow;

        public VariablesDialogViewModel()
        {
            OKButtonClick = new RelayCommand(obj => CloseWindow(this, EventArgs.Empty), obj => true);
        }

        public System.Windows.Input.ICommand OKButtonClick { get; internal set; }
    }
}
