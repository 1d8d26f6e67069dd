/*
 * Holds the Get Data block's device, weld duration source and acquisition settings for the diagram
 * editor. LoadParameters parses a block's string parameters through a ReadData operation and
 * copies the results. OptionsCommand copies the settings into a ReadDataOptions dialog, and after
 * Save copies them back, builds a fresh parameter set and passes SaveParameters' output to
 * readDataVisualEditor. SaveParameters writes every setting as a string under a fixed key.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using DataAcquisitionLayer.Model;
using VisualOperationsEditor.Views;
using WeldMonitorCommonClasses.ViewModel;

namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// Diagram symbol model for the Get Data block. Its settings are the ones ReadData.LoadParameters
    /// reads; after a Save in the options dialog they are also pushed into readDataVisualEditor, so
    /// the blocks after it see the chosen channels.
    /// </summary>
    internal class ReadDataViewModel : ISymbolViewModel
    {
        /// <summary>
        /// Created here and refreshed only by a saved dialog; LoadParameters parses into a separate
        /// ReadData and leaves this one untouched.
        /// </summary>
        public Operations.Model.ReadData readDataVisualEditor { get; set; } = new Operations.Model.ReadData();
        public string DeviceName { get; set; } = "";
        public string IpAddress { get; set; } = "";
        public string IpPort { get; set; } = "";
        public bool FixedWeldDuration { get; set; } = true;
        public bool WeldDurationFromOperationParameter { get; set; } = false;
        public string WeldDurationParameterId { get; set; } = "";
        /// <summary>
        /// Replaced, not modified, when the dialog is saved, so a reference held elsewhere keeps
        /// the old values.
        /// </summary>
        public DataAcquisitionParameters DataAcquisitionParameters { get; set; } = new DataAcquisitionParameters();

        public ReadDataViewModel()
        {
            OptionsCommand = new RelayCommand(OptionsCommandExecute, obj => true);
        }

        public ICommand OptionsCommand { get; internal set; }

        private void OptionsCommandExecute(object obj)
        {
            // Unlike the other blocks, this dialog is centred on the main window, not placed at
            // the block.
            ReadDataOptions options = new ReadDataOptions();
            ReadDataOptionsViewModel vm = options.DataContext as ReadDataOptionsViewModel;
            vm.DeviceName = DeviceName;
            vm.IpAddress = IpAddress;
            vm.IpPort = IpPort;
            vm.FixedWeldDuration = FixedWeldDuration;
            vm.WeldDurationFromOperationParameter = WeldDurationFromOperationParameter;
            vm.WeldDurationParameterId = WeldDurationParameterId;
            // The dialog takes duration and data rate as floats.
            vm.WeldDuration = Convert.ToSingle(DataAcquisitionParameters.Duration);
            vm.DataRate = Convert.ToSingle(DataAcquisitionParameters.DataRate);
            // Only a stored trigger type replaces the dialog's default of GPIO_0_IRQ.
            if (!String.IsNullOrEmpty(DataAcquisitionParameters.TriggerType))
            {
                vm.TriggerType = DataAcquisitionParameters.TriggerType;
            }
            // Each stored channel id becomes one editable row.
            foreach (string id in DataAcquisitionParameters.ChannelIds)
            {
                vm.ProbeName.Add(new ProbeIDClass { ProbeID = id });
            }

            options.Owner = Application.Current.MainWindow;
            options.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            options.ShowDialog();

            if (!vm.Canceled)
            {
                DeviceName = vm.DeviceName;
                IpAddress = vm.IpAddress;
                IpPort = vm.IpPort;
                FixedWeldDuration = vm.FixedWeldDuration;
                WeldDurationFromOperationParameter = vm.WeldDurationFromOperationParameter;
                WeldDurationParameterId = vm.WeldDurationParameterId;
                // The rows' ids are added in list order, empty ones included.
                DataAcquisitionParameters = new DataAcquisitionParameters { Duration = vm.WeldDuration, DataRate = vm.DataRate, TriggerType = vm.TriggerType };
                foreach (ProbeIDClass probeName in vm.ProbeName)
                {
                    DataAcquisitionParameters.ChannelIds.Add(probeName.ProbeID);
                }
                // Round-tripping through SaveParameters gives readDataVisualEditor the same parsed
                // state a loaded block would have.
                readDataVisualEditor.LoadParameters(SaveParameters());
            }
        }

        /// <summary>
        /// Parsing is left to the ReadData operation, and its results are copied here.
        /// </summary>
        public void LoadParameters(Dictionary<string, string> parameters)
        {
            Operations.Model.ReadData op = new Operations.Model.ReadData();
            op.LoadParameters(parameters);
            DeviceName = op.DeviceName;
            IpAddress = op.IpAddress;
            IpPort = op.IpPort;
            FixedWeldDuration = op.FixedWeldDuration;
            WeldDurationFromOperationParameter = op.WeldDurationFromOperationParameter;
            WeldDurationParameterId = op.WeldDurationParameterId;
            // The fallback keeps later reads of Duration, DataRate and ChannelIds from meeting a
            // null object.
            DataAcquisitionParameters = op.DataAcquisitionParameters ?? new DataAcquisitionParameters();
        }

        public Dictionary<string, string> SaveParameters()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // The device goes under the key Device, not DeviceName.
            parameters.Add("Device", DeviceName);
            parameters.Add("IpAddress", IpAddress);
            parameters.Add("IpPort", IpPort);
            // Booleans and numbers are written with ToString, so numeric text follows the current
            // culture.
            parameters.Add("FixedWeldDuration", FixedWeldDuration.ToString());
            parameters.Add("WeldDurationFromOperationParameter", WeldDurationFromOperationParameter.ToString());
            parameters.Add("WeldDurationParameterId", WeldDurationParameterId);
            parameters.Add("WeldDuration", DataAcquisitionParameters.Duration.ToString());
            parameters.Add("DataRate", DataAcquisitionParameters.DataRate.ToString());
            parameters.Add("TriggerType", DataAcquisitionParameters.TriggerType);
            // Channel ids are joined with "|": ids A and B become "A|B".
            parameters.Add("ProbeNames", string.Join("|", DataAcquisitionParameters.ChannelIds));
            return parameters;
        }

    }
}
