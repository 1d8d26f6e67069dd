/*
 * Backs the list window with an observable collection of timestamped strings and a command that
 * empties it. The handler fills the collection on the UI thread while draining its buffer, and the
 * collection notifies bound lists itself, so adding lines needs no PropertyChanged call.
 */
using CriticalMessages.Model;
using CriticalMessages.Views;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using WeldMonitorCommonClasses.ViewModel;

namespace CriticalMessages.ViewModel
{
    public class CriticalUserMessagesViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<string>  CriticalMessages { get; set; } = new ObservableCollection<string>();      
        public CriticalUserMessagesViewModel()
        {
            CreateClearMessagesCommand();
        }

        public ICommand ClearMessagesCommand { get; internal set; }

        private bool CanExecuteClearMessagesCommand(object obj)
        {
            // Clearing is allowed at all times, even when the list is already empty.
            return true;
        }

        private void CreateClearMessagesCommand()
        {
            ClearMessagesCommand = new RelayCommand(ClearMessagesCommandExecute,
                CanExecuteClearMessagesCommand);
        }


        private void ClearMessagesCommandExecute(object obj)
        {
            // Only the displayed lines are removed; messages still waiting in the handler's buffer
            // appear on the next Show.
            CriticalMessages.Clear();
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
