/*
 * Wraps two delegates as a WPF ICommand. Execute passes the command parameter to the action.
 * CanExecute returns false when no action was given and otherwise asks the predicate.
 * CanExecuteChanged hands its handlers to CommandManager.RequerySuggested, so WPF re-queries the
 * state by itself.
 */
using System.Windows.Input;
using System;

namespace WeldMonitorCommonClasses.ViewModel
{
    public class RelayCommand : System.Windows.Input.ICommand
    {
        private Action<object> _executemethod;
        private System.Func<object, bool> _canexecutemethod;
        public RelayCommand(Action<object> executemethod, System.Func<object, bool> canexecutemethod)
        {
            _executemethod = executemethod;
            _canexecutemethod = canexecutemethod;
        }

        public bool CanExecute(object parameter)
        {
            if (_executemethod != null)
            {
                return _canexecutemethod(parameter);
            }
            else
            {
                return false;
            }

        }
        public event EventHandler CanExecuteChanged
        {
            // Handlers are held by CommandManager, so this class keeps no list of its own.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _executemethod(parameter);
        }
    }
}
