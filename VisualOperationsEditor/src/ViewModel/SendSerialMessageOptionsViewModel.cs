/*
 * Holds the state of the Send Serial Message options dialog: a message editor model and a set of
 * serial port settings. The Save and Cancel commands both raise CloseWindow. Only Save clears
 * Canceled, so whoever opened the dialog reads Canceled after it closes to decide whether to keep
 * the edits. ConfigureSerialPortViewModel raises PropertyChanged with each setter's property name
 * so that bound controls refresh.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using WeldMonitorCommonClasses.ViewModel;

namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// Model for the Send Serial Message options dialog: the message fields and the serial port
    /// settings. Canceled stays true unless Save runs.
    /// </summary>
    internal class SendSerialMessageOptionsViewModel
    {
        public event EventHandler CloseWindow;
        /// <summary>
        /// Starts true, so a close by any path other than Save counts as canceled.
        /// </summary>
        public bool Canceled { get; set; } = true;

        public MessageEditorViewModel MessageEditorVM { get; set; } = new MessageEditorViewModel();
        public ConfigureSerialPortViewModel ConfigureSerialPortVM { get; set; } = new ConfigureSerialPortViewModel();

        public SendSerialMessageOptionsViewModel()
        {
            // Canceled is cleared before CloseWindow is raised, so a handler that closes the
            // window already sees the saved result.
            SaveCommand = new RelayCommand(obj => { Canceled = false; CloseWindow(this, EventArgs.Empty); }, obj => true);
            // Cancel leaves Canceled as it is; after a fresh dialog that is true.
            CancelCommand = new RelayCommand(obj => CloseWindow(this, EventArgs.Empty), obj => true);
        }

        public ICommand SaveCommand { get; internal set; }
        public ICommand CancelCommand { get; internal set; }
    }

    /// <summary>
    /// The serial port settings edited by the ConfigureSerialPort control.
    /// </summary>
    internal class ConfigureSerialPortViewModel : INotifyPropertyChanged
    {
        private string serialPortName;
        /// <summary>
        /// Each setter raises PropertyChanged on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public string SerialPortName { get { return serialPortName; } set { serialPortName = value; OnPropertyChanged("SerialPortName"); } }
        private int serialPortBaudRate;
        public int SerialPortBaudRate { get { return serialPortBaudRate; } set { serialPortBaudRate = value; OnPropertyChanged("SerialPortBaudRate"); } }
        private string serialPortParity;
        public string SerialPortParity { get { return serialPortParity; } set { serialPortParity = value; OnPropertyChanged("SerialPortParity"); } }
        private int serialPortDataBits;
        public int SerialPortDataBits { get { return serialPortDataBits; } set { serialPortDataBits = value; OnPropertyChanged("SerialPortDataBits"); } }
        private int serialPortStopBits;
        public int SerialPortStopBits { get { return serialPortStopBits; } set { serialPortStopBits = value; OnPropertyChanged("SerialPortStopBits"); } }
        private string serialPortHandshake;
        public string SerialPortHandshake { get { return serialPortHandshake; } set { serialPortHandshake = value; OnPropertyChanged("SerialPortHandshake"); } }
        private string serialPortRTSEnable;
        public string SerialPortRTSEnable { get { return serialPortRTSEnable; } set { serialPortRTSEnable = value; OnPropertyChanged("SerialPortRTSEnable"); } }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The null-conditional call skips raising when nothing has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
