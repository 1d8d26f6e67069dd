/*
 * Holds a data-acquisition symbol's settings: the device name, address and port, the acquisition
 * parameters (duration, data rate, trigger type and channel IDs), and the sample count and
 * interval. OptionsCommand copies these into a GetDataExtendedOptions dialog placed relative to
 * the main window. After the modal dialog closes, a save copies the edits back and pushes the
 * device and parameters into readDataVisualEditor, while a cancel restores the dialog's device
 * name. LoadParameters lets an Operations.Model.GetDataExtended parse the dictionary and copies
 * its fields. SaveParameters writes the fields back under its own keys, joining channel IDs with
 * "|".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using VisualOperationsEditor.Views;
using WeldMonitorCommonClasses.ViewModel;

namespace VisualOperationsEditor.ViewModel
{
    internal class GetDataExtendedViewModel : ISymbolViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Operation model updated when options are saved; it receives the device name and the very
        /// same DataAcquisitionParameters object.
        /// </summary>
        public Operations.Model.GetDataExtended readDataVisualEditor { get; set; } = new Operations.Model.GetDataExtended();
        public delegate Point GetPoint();
        public string DeviceName { get; set; } = "";
        public string IpAddress { get; set; } = "";
        public string IpPort { get; set; } = "";
        /// <summary>
        /// An object whose members the options command edits in place; LoadParameters replaces it
        /// as a whole.
        /// </summary>
        public DataAcquisitionLayer.Model.DataAcquisitionParameters DataAcquisitionParameters { get; set; } = new DataAcquisitionLayer.Model.DataAcquisitionParameters();
        public uint NumberOfSamples { get; set; } = 1;
        public uint DataPointInterval { get; set; } = 1;

        public GetDataExtendedViewModel()
        {
            CreateOptionsCommand();
        }

        public ICommand OptionsCommand { get; internal set; }
        private bool CanExecuteOptionsCommand(object obj)
        {
            return true;
        }

        private void CreateOptionsCommand()
        {
            OptionsCommand = new RelayCommand(new Action<object>(this.OptionsCommandExecute), new Func<object, bool>(this.CanExecuteOptionsCommand));
        }

        private void OptionsCommandExecute(object obj)
        {
            GetDataExtendedOptions getDataExtendedOptions = new GetDataExtendedOptions();
            GetDataExtendedOptionsViewModel getDataExtendedOptionsVM = getDataExtendedOptions.DataContext as GetDataExtendedOptionsViewModel;
            getDataExtendedOptionsVM.DeviceName = DeviceName;
            getDataExtendedOptionsVM.IpAddress = IpAddress;
            getDataExtendedOptionsVM.IpPort = IpPort;
            // The dialog works with float values, so duration and data rate are converted here and
            // assigned back from the dialog on save.
            getDataExtendedOptionsVM.WeldDuration = Convert.ToSingle(DataAcquisitionParameters.Duration);
            getDataExtendedOptionsVM.DataRate = Convert.ToSingle(DataAcquisitionParameters.DataRate);
            // A null or empty trigger type leaves the dialog's own default in place rather than
            // overwriting it.
            if (!String.IsNullOrEmpty(DataAcquisitionParameters.TriggerType))
            {
                getDataExtendedOptionsVM.TriggerType = DataAcquisitionParameters.TriggerType;
            }
            // Each channel ID becomes one ProbeIDClass entry in the dialog's ProbeName collection,
            // in list order.
            foreach (string id in DataAcquisitionParameters.ChannelIds)
            {
                getDataExtendedOptionsVM.ProbeName.Add(new ProbeIDClass { ProbeID = id });
            }
            OnPropertyChanged("ProbeName");

            getDataExtendedOptionsVM.NumberOfSamples = NumberOfSamples;
            getDataExtendedOptionsVM.DataPointInterval = DataPointInterval;

            // Access the window's private position members.
            FieldInfo leftField = typeof(Window).GetField("_actualLeft", BindingFlags.Instance | BindingFlags.NonPublic);
            // The main window's left edge comes from the non-public field read by reflection; the
            // dialog starts 15 units right of it and, below, 95 units beneath its top.
            getDataExtendedOptions.Left = (double)leftField.GetValue(Application.Current.MainWindow);
            getDataExtendedOptions.Left += 15;
            FieldInfo topField = typeof(Window).GetField("_actualTop", BindingFlags.Instance | BindingFlags.NonPublic);
            getDataExtendedOptions.Top = (double)topField.GetValue(Application.Current.MainWindow);
            getDataExtendedOptions.Top += 95;
            // ShowDialog blocks until the dialog closes, so Canceled holds its final value on the
            // next line.
            getDataExtendedOptions.ShowDialog();
            if (!getDataExtendedOptionsVM.Canceled)
            {
                DeviceName = getDataExtendedOptionsVM.DeviceName;
                IpAddress = getDataExtendedOptionsVM.IpAddress;
                IpPort = getDataExtendedOptionsVM.IpPort;
                DataAcquisitionParameters.Duration = getDataExtendedOptionsVM.WeldDuration;
                DataAcquisitionParameters.DataRate = getDataExtendedOptionsVM.DataRate;
                DataAcquisitionParameters.TriggerType = getDataExtendedOptionsVM.TriggerType;
                // A new list is rebuilt from the dialog's probes, so removals and reordering made
                // in the dialog carry over in order.
                DataAcquisitionParameters.ChannelIds = new List<string>();
                foreach (ProbeIDClass probeName in getDataExtendedOptionsVM.ProbeName)
                {
                    DataAcquisitionParameters.ChannelIds.Add(probeName.ProbeID);
                }
                NumberOfSamples = getDataExtendedOptionsVM.NumberOfSamples;
                DataPointInterval = getDataExtendedOptionsVM.DataPointInterval;
                // Also, configure the editor's read operation.
                readDataVisualEditor.DeviceName = DeviceName;
                // The same parameters object is assigned, so later in-place edits to
                // DataAcquisitionParameters are also seen by readDataVisualEditor.
                readDataVisualEditor.DataAcquisitionParameters = DataAcquisitionParameters;
            }
            else
            {
                // Set device name back to what it was when canceled.
                if (getDataExtendedOptionsVM.DeviceName != DeviceName)
                {
                    // Only the dialog's view model is touched; this view model's fields were left
                    // unchanged on cancel.
                    getDataExtendedOptionsVM.DeviceName = DeviceName;
                }
            }
        }

        public GetPoint GetControlLocation { get; set; }

        /// <summary>
        /// Parsing, and any handling of absent keys, is left to the operation model's
        /// LoadParameters; this method only copies the parsed fields and does not update
        /// readDataVisualEditor.
        /// </summary>
        public void LoadParameters(Dictionary<string, string> parameters)
        {
            Operations.Model.GetDataExtended op = new Operations.Model.GetDataExtended();
            op.LoadParameters(parameters);
            DeviceName = op.DeviceName;
            IpAddress = op.IpAddress;
            IpPort = op.IpPort;
            DataAcquisitionParameters = op.DataAcquisitionParameters;
            NumberOfSamples = op.NumberOfSamples;
            DataPointInterval = op.DataPointInterval;
        }

        /// <summary>
        /// Some keys differ from the property names: DeviceName is saved as "Device" and Duration
        /// as "WeldDuration".
        /// </summary>
        public Dictionary<string, string> SaveParameters()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("Device", DeviceName);
            parameters.Add("IpAddress", IpAddress);
            parameters.Add("IpPort", IpPort);
            parameters.Add("WeldDuration", DataAcquisitionParameters.Duration.ToString());
            parameters.Add("DataRate", DataAcquisitionParameters.DataRate.ToString());
            parameters.Add("TriggerType", DataAcquisitionParameters.TriggerType);
            // The separator goes before every ID after the first. IDs P1, P2 and P3 give
            // "P1|P2|P3", a single ID gives just that ID, and an empty list gives an empty string.
            string probeNames = "";
            foreach (string probeName in DataAcquisitionParameters.ChannelIds)
            {
                if (probeNames.Length > 0)
                {
                    probeNames += "|";
                }
                probeNames += probeName;
            }
            parameters.Add("ProbeNames", probeNames);
            parameters.Add("NumberOfSamples", NumberOfSamples.ToString());
            parameters.Add("DataPointInterval", DataPointInterval.ToString());
            return parameters;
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
