/*
 * Describes one tab: its title, the view model and user control shown in it, and a DeleteThis
 * mark. Title, view model and control raise PropertyChanged when set; DeleteThis is a plain flag.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace WeldMonitorCommonClasses.Model
{
    public class TabContentInfo : INotifyPropertyChanged
    {
        private string tabName = "";
        public string TabName
        {
            get { return tabName; }
            set
            {
                tabName = value;
                OnPropertyChanged("TabName");
            }
        }

        /// <summary>
        /// Setting this flag raises no PropertyChanged, so bindings to it do not refresh when it
        /// changes.
        /// </summary>
        public bool DeleteThis { get; set; } = false;

        /// <summary>
        /// Typed as object so any view model can be attached; nothing here checks what is assigned.
        /// </summary>
        private object currentViewModel;
        public object CurrentViewModel
        {
            get { return currentViewModel; }
            set
            {
                currentViewModel = value;
                OnPropertyChanged("CurrentViewModel");
            }
        }

        private UserControl currentUserControl;
        public UserControl CurrentUserControl
        {
            get { return currentUserControl; }
            set
            {
                currentUserControl = value;
                OnPropertyChanged("CurrentUserControl");
            }
        }



        
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the handler first keeps a concurrent unsubscribe from leaving a null
            // delegate between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

    }
}
