using System.Collections.ObjectModel;
using WeldMonitorCommonClasses.Model;

namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// The message fields edited by the MessageEditor in the send message options dialogs.
    /// </summary>
    internal class MessageEditorViewModel
    {
        public ObservableCollection<OutputMessage> SelectedMessageFields { get; set; } = new ObservableCollection<OutputMessage>();
    }
}
