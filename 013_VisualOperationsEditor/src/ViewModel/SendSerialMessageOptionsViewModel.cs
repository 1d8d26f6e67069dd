using System;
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
        public bool Canceled { get; set; } = true;

        public MessageEditorViewModel MessageEditorVM { get; set; } = new MessageEditorViewModel();
        public ConfigureSerialPortViewModel ConfigureSerialPortVM { get; set; } = new ConfigureSerialPortViewModel();

        public SendSerialMessageOptionsViewModel()
        {
            SaveCommand = new RelayCommand(obj => { Canceled = false; CloseWindow(this, EventArgs.Empty); }, obj => true);
            CancelCommand = new RelayCommand(obj => CloseWindow(this, EventArgs.Empty), obj => true);
        }

        public ICommand SaveCommand { get; internal set; }
        public ICommand CancelCommand { get; internal set; }
    }

    /// <summary>
    /// The serial port settings edited by the ConfigureSerialPort control.
    /// </summary>
    internal class ConfigureSerialPortViewModel
    {
        public string SerialPortName { get; set; }
        public int SerialPortBaudRate { get; set; }
        public string SerialPortParity { get; set; }
        public int SerialPortDataBits { get; set; }
        public int SerialPortStopBits { get; set; }
        public string SerialPortHandshake { get; set; }
        public string SerialPortRTSEnable { get; set; }
    }
}
