/*
 * Holds the title and text shown by the critical message box and raises PropertyChanged whenever
 * either is set, so bound controls refresh. The handler writes Message both on the UI thread and
 * from a background task.
 */
using CriticalMessages.Model;
using CriticalMessages.Views;
using System.ComponentModel;
using System.Windows;
using WeldMonitorCommonClasses.ViewModel;

namespace CriticalMessages.ViewModel
{
    public class CriticalUserMessageBoxViewModel : INotifyPropertyChanged
    {
        private string title = "";

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                // The event is raised on every set, even when the new value equals the old one.
                OnPropertyChanged("Title");
            }
        }

        private string message = "";

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                OnPropertyChanged("Message");
            }
        }


        public CriticalUserMessageBoxViewModel()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first means a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
