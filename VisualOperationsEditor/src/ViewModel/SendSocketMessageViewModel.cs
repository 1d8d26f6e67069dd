/*
 * Backs a send-socket-message symbol that keeps a list of message fields plus an IP address and
 * port as strings. OptionsCommand opens a modal options dialog at the symbol's screen location. It
 * copies the current values into the dialog's nested message-editor and socket view models, and
 * copies them back only when the dialog is not canceled. LoadParameters and SaveParameters convert
 * the same state to and from a string dictionary, packing the fields into one string delimited by
 * '|' and ';'.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.ComponentModel;

using NLog;

using WeldMonitorCommonClasses.ViewModel;
using WeldMonitorCommonClasses.Model;

namespace VisualOperationsEditor.ViewModel
{
    class SendSocketMessageViewModel : INotifyPropertyChanged, ISymbolViewModel
    {
        #region ISymbolViewModel
        public delegate Point GetPoint();
        /// <summary>
        /// Set by the owner. OptionsCommandExecute calls it first to place the dialog; if it is
        /// unset, the call throws into the catch and no dialog opens.
        /// </summary>
        public GetPoint GetControlLocation { get; set; }
        #endregion ISymbolViewModel

        public List<OutputMessage> MessageFields { get; set; } = new List<OutputMessage>();
        public string IpAddressString { get; set; } = "";
        public string IpPortString { get; set; } = "";

        public SendSocketMessageViewModel()
        {
            CreateOptionsCommand();
        }
        #region Commands

        #region LocalSourceCommand

        public ICommand OptionsCommand { get; internal set; }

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
            try
            {
                Point point = GetControlLocation();

                Views.SendSocketMessageOptions options = new Views.SendSocketMessageOptions();
                ViewModel.SendSocketMessageOptionsViewModel optionsViewModel = options.DataContext as ViewModel.SendSocketMessageOptionsViewModel;
                // The dialog edits a new ObservableCollection built from MessageFields, so
                // cancelling leaves the list's membership unchanged.
                optionsViewModel.MessageEditorVM.SelectedMessageFields = new System.Collections.ObjectModel.ObservableCollection<OutputMessage>(MessageFields);
                optionsViewModel.ConfigureSocketVM.IpAddressString = IpAddressString;
                optionsViewModel.ConfigureSocketVM.IpPortString = IpPortString;
                options.Left = point.X;
                options.Top = point.Y;
                // The position set above may be corrected by OnLoaded once the window has loaded.
                options.Loaded += OnLoaded;

                options.ShowDialog();

                if (false == optionsViewModel.Canceled)
                {
                    // Replaces MessageFields with a new list holding the dialog's final fields.
                    MessageFields = optionsViewModel.MessageEditorVM.SelectedMessageFields.ToList();
                    IpAddressString = optionsViewModel.ConfigureSocketVM.IpAddressString;
                    IpPortString = optionsViewModel.ConfigureSocketVM.IpPortString;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Views.SendSocketMessageOptions optionsWindow = sender as Views.SendSocketMessageOptions;
            // Only the bottom edge is clamped: if the dialog would extend below the main window,
            // it moves up so the two bottoms align. Example: main Top 100 and Height 800 give a
            // bottom of 900; dialog Top 700 and Height 300 reach 1000, so Top becomes 600.
            if ((optionsWindow.Top + optionsWindow.Height) > (Application.Current.MainWindow.Top + Application.Current.MainWindow.Height))
            {
                optionsWindow.Top = (Application.Current.MainWindow.Top + Application.Current.MainWindow.Height) - optionsWindow.Height;
            }
        }
        #endregion LocalSourceCommand

        #endregion Commands

        #region ISymbolViewModel

        public void LoadParameters(Dictionary<string, string> parameters)
        {
            try
            {
                string messageFields = parameters["MessageFields"];
                // The stored format is FieldContents;FreeText pairs joined by '|'. Empty entries
                // are dropped, so an empty string yields no fields.
                var messageFieldsList = messageFields.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                MessageFields = new List<OutputMessage>();
                foreach (string field in messageFieldsList)
                {
                    // Parts after the second are ignored. A field with no ';' makes chars[1]
                    // throw, which leaves MessageFields with the fields parsed so far and the
                    // address and port unchanged.
                    var chars = field.Split(';').ToList();
                    OutputMessage message = new OutputMessage();
                    message.FieldContents = chars[0];
                    message.FreeText = chars[1];
                    MessageFields.Add(message);
                }
                
                IpAddressString = parameters["IpAddress"];
                IpPortString = parameters["IpPort"];
            }
            catch
            {
                // The catch only guarantees a non-null list; a missing MessageFields key keeps the
                // previous list, address and port.
                if(null == MessageFields)
                {
                    MessageFields = new List<OutputMessage>();
                }
            }
        }

        public Dictionary<string, string> SaveParameters()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            string messages = "";
            // Example: fields (A, x) and (B, empty) produce "A;x|B;", which LoadParameters reads
            // back as the same two pairs.
            for (int index = 0; index < MessageFields.Count; ++index)
            {
                if (index > 0)
                {
                    messages += "|";
                }
                string field = "";
                field += MessageFields[index].FieldContents;
                field += ";";
                field += MessageFields[index].FreeText;
                messages += field;
            }
            parameters.Add("MessageFields", messages);
            parameters.Add("IpAddress", IpAddressString);
            parameters.Add("IpPort", IpPortString);

            return parameters;
        }

        #endregion ISymbolViewModel

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion INotifyPropertyChanged

        #region Logging

        private static Logger logger = LogManager.GetCurrentClassLogger();

        #endregion Logging
    }
}
