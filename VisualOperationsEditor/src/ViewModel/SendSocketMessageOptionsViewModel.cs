using System;
using System.ComponentModel;
using System.Windows.Input;
using WeldMonitorCommonClasses.ViewModel;

namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// Model for the Send Socket Message options dialog: the message fields and the address and
    /// port they are sent to. Canceled stays true unless Save runs.
    /// </summary>
    internal class SendSocketMessageOptionsViewModel
    {
        public event EventHandler CloseWindow;
        public bool Canceled { get; set; } = true;

        public MessageEditorViewModel MessageEditorVM { get; set; } = new MessageEditorViewModel();
        public ConfigureSocketViewModel ConfigureSocketVM { get; set; } = new ConfigureSocketViewModel();

        public SendSocketMessageOptionsViewModel()
        {
            SaveCommand = new RelayCommand(obj => { Canceled = false; CloseWindow(this, EventArgs.Empty); }, obj => true);
            CancelCommand = new RelayCommand(obj => CloseWindow(this, EventArgs.Empty), obj => true);
        }

        public ICommand SaveCommand { get; internal set; }
        public ICommand CancelCommand { get; internal set; }
    }

    /// <summary>
    /// The address and port edited by the ConfigureSocket control.
    /// </summary>
    internal class ConfigureSocketViewModel : INotifyPropertyChanged
    {
        private string ipAddressString;
        public string IpAddressString { get { return ipAddressString; } set { ipAddressString = value; OnPropertyChanged("IpAddressString"); } }
        private string ipPortString;
        public string IpPortString { get { return ipPortString; } set { ipPortString = value; OnPropertyChanged("IpPortString"); } }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
