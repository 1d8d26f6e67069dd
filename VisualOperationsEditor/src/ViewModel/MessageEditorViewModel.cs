using System.Collections.ObjectModel;
using System.ComponentModel;
using WeldMonitorCommonClasses.Model;

namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// The message fields edited by the MessageEditor in the send message options dialogs. The
    /// block's view model replaces the collection after the dialog is built, so the change is
    /// announced.
    /// </summary>
    internal class MessageEditorViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<OutputMessage> selectedMessageFields = new ObservableCollection<OutputMessage>();
        public ObservableCollection<OutputMessage> SelectedMessageFields { get { return selectedMessageFields; } set { selectedMessageFields = value; OnPropertyChanged("SelectedMessageFields"); } }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
