/*
 * View model for a send-serial-message symbol. It holds the serial port settings and an ordered
 * list of message fields. OptionsCommand opens a modal dialog seeded with copies of both, and the
 * results are copied back only when the dialog was not canceled. SaveParameters and LoadParameters
 * turn the fields into one delimited string and the port settings into one entry each.
 * LoadParameters applies default settings when a key or a number is missing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using VisualOperationsEditor.Views;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.ViewModel;

namespace VisualOperationsEditor.ViewModel
{
    class SendSerialMessageViewModel : INotifyPropertyChanged, ISymbolViewModel
    {
        public string SerialPortName { get; set; }
        public int SerialPortBaudRate { get; set; }
        public string SerialPortParity { get; set; }
        public int SerialPortDataBits { get; set; }
        public int SerialPortStopBits { get; set; }
        public string SerialPortHandshake { get; set; }
        public string SerialPortRTSEnable { get; set; }

        /// <summary>
        /// Each OutputMessage pairs FieldContents with FreeText; their order is kept through the
        /// dialog and through saving.
        /// </summary>
        public List<OutputMessage> MessageFields { get; set; }

        public SendSerialMessageViewModel()
        {

            // MessageFields starts as an empty list, so SaveParameters and the dialog can run
            // before any parameters are loaded.
            MessageFields = new List<OutputMessage>();
            CreateOptionsCommand();

        }


        public System.Windows.Input.ICommand OptionsCommand { get; internal set; }
        private bool CanExecuteOptionsCommand(object obj)
        {
            return true;
        }
        private void CreateOptionsCommand()
        {
            OptionsCommand = new RelayCommand(OptionsCommandExecute, CanExecuteOptionsCommand);
        }
        private void OptionsCommandExecute(object obj)
        {
            // GetControlLocation is called without a null check and must be assigned before the
            // command runs.
            Point p = GetControlLocation();
            SendSerialMessageOptions sendSerialMessageOptions = new SendSerialMessageOptions();
            SendSerialMessageOptionsViewModel vm = sendSerialMessageOptions.DataContext as SendSerialMessageOptionsViewModel;

            // The dialog receives new OutputMessage objects, so edits made in it cannot change
            // this list until the copy-back below.
            vm.MessageEditorVM.SelectedMessageFields = new ObservableCollection<OutputMessage>();
            for (int i = 0; i < MessageFields.Count; i++)
            {
                vm.MessageEditorVM.SelectedMessageFields.Add(new OutputMessage() { FieldContents = MessageFields[i].FieldContents, FreeText = MessageFields[i].FreeText });
            }
            vm.ConfigureSerialPortVM.SerialPortName = SerialPortName;
            vm.ConfigureSerialPortVM.SerialPortBaudRate = SerialPortBaudRate;
            vm.ConfigureSerialPortVM.SerialPortParity = SerialPortParity;
            vm.ConfigureSerialPortVM.SerialPortDataBits = SerialPortDataBits;
            vm.ConfigureSerialPortVM.SerialPortStopBits = SerialPortStopBits;
            vm.ConfigureSerialPortVM.SerialPortHandshake = SerialPortHandshake;
            vm.ConfigureSerialPortVM.SerialPortRTSEnable = SerialPortRTSEnable;

            sendSerialMessageOptions.Left = p.X;
            sendSerialMessageOptions.Top = p.Y;
            sendSerialMessageOptions.Loaded += OnLoaded;

            sendSerialMessageOptions.ShowDialog();

            if (vm.Canceled == false)
            {
                // ToList takes a snapshot of the dialog's collection, replacing the list
                // wholesale.
                MessageFields = vm.MessageEditorVM.SelectedMessageFields.ToList();
                SerialPortName = vm.ConfigureSerialPortVM.SerialPortName;
                SerialPortBaudRate = vm.ConfigureSerialPortVM.SerialPortBaudRate;
                SerialPortParity = vm.ConfigureSerialPortVM.SerialPortParity;
                SerialPortDataBits = vm.ConfigureSerialPortVM.SerialPortDataBits;
                SerialPortStopBits = vm.ConfigureSerialPortVM.SerialPortStopBits;
                SerialPortHandshake = vm.ConfigureSerialPortVM.SerialPortHandshake;
                SerialPortRTSEnable = vm.ConfigureSerialPortVM.SerialPortRTSEnable;
            }
        }

        public delegate Point GetPoint();
        public GetPoint GetControlLocation { get; set; }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SendSerialMessageOptions opts = sender as SendSerialMessageOptions;
            // This clamps the dialog so its bottom edge does not go past the main window's bottom
            // edge, moving it up by the overflow.
            if (opts.Top + opts.Height > Application.Current.MainWindow.Top + Application.Current.MainWindow.Height)
            {
                opts.Top = Application.Current.MainWindow.Top + Application.Current.MainWindow.Height - opts.Height;
            }
        }

        public void LoadParameters(Dictionary<string, string> parameters)
        {
            try
            {
                string str = parameters["MessageFields"];
                // Records are separated by '|' and empty records are dropped. For example,
                // "A;x|B;" yields two records, "A;x" and "B;".
                List<string> items = str.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                MessageFields = new List<OutputMessage>();
                foreach (string item in items)
                {
                    // Each record is split on ';'; index 0 becomes FieldContents and index 1
                    // becomes FreeText. "B;" therefore gives FieldContents "B" and FreeText "".
                    List<string> splitted = item.Split(new char[] { ';' }).ToList();
                    OutputMessage outputMessage = new OutputMessage();
                    outputMessage.FieldContents = splitted[0];
                    outputMessage.FreeText = splitted[1];
                    MessageFields.Add(outputMessage);
                }

                SerialPortName = parameters["SerialPortName"];
                // Convert.ToInt32 throws on non-numeric text, which sends the rest of the load to
                // the catch block.
                SerialPortBaudRate = Convert.ToInt32(parameters["SerialPortBaudRate"]);
                SerialPortParity = parameters["SerialPortParity"];
                SerialPortDataBits = Convert.ToInt32(parameters["SerialPortDataBits"]);
                SerialPortStopBits = Convert.ToInt32(parameters["SerialPortStopBits"]);
                SerialPortHandshake = parameters["SerialPortHandshake"];
                SerialPortRTSEnable = parameters["SerialPortRTSEnable"];
            }
            catch
            {
                if (MessageFields == null)
                {
                    MessageFields = new List<OutputMessage>();
                }
                if (SerialPortBaudRate == 0)
                {
                    SerialPortBaudRate = 115200;
                }
                if (String.IsNullOrEmpty(SerialPortParity))
                {
                    SerialPortParity = "None";
                }
                if (SerialPortDataBits == 0)
                {
                    SerialPortDataBits = 8;
                }
                if (String.IsNullOrEmpty(SerialPortHandshake))
                {
                    SerialPortHandshake = "None";
                }
                if (String.IsNullOrEmpty(SerialPortRTSEnable))
                {
                    SerialPortRTSEnable = "False";
                }
            }
        }

        public Dictionary<string, string> SaveParameters()
        {
            Dictionary<string, string> retVal = new Dictionary<string, string>();

            // This builds the format LoadParameters parses: "FieldContents;FreeText" per field,
            // joined by '|' with no leading or trailing separator. An empty list saves as "",
            // which loads back as no fields.
            string messageFields = "";
            for (int i = 0; i < MessageFields.Count; i++)
            {
                if (i > 0)
                {
                    messageFields += @"|";
                }
                string str = "";
                str += MessageFields[i].FieldContents;
                str += ";";
                str += MessageFields[i].FreeText;
                messageFields += str;
            }
            retVal.Add("MessageFields", messageFields);

            retVal.Add("SerialPortName", SerialPortName);
            // Numeric settings are stored with ToString and read back with Convert.ToInt32.
            retVal.Add("SerialPortBaudRate", SerialPortBaudRate.ToString());
            retVal.Add("SerialPortParity", SerialPortParity);
            retVal.Add("SerialPortDataBits", SerialPortDataBits.ToString());
            retVal.Add("SerialPortStopBits", SerialPortStopBits.ToString());
            retVal.Add("SerialPortHandshake", SerialPortHandshake);
            retVal.Add("SerialPortRTSEnable", SerialPortRTSEnable);

            return retVal;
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
