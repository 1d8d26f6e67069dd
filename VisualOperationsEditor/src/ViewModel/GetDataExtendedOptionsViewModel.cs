/*
 * Backs the data acquisition options dialog with bindable fields for the device, its address,
 * duration, data rate, trigger, sample count and point interval, plus an editable list of channel
 * ids. Each setter raises PropertyChanged so the bound view updates. The block view model fills
 * the fields, shows the dialog and reads them back only when Canceled is false. Save and Cancel
 * both end by raising CloseWindow for the window to close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using DataAcquisitionLayer.Model;
using WeldMonitorCommonClasses.ViewModel;

namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// Model for the data acquisition options dialog: device, acquisition settings and the list of
    /// channel ids. Canceled stays true unless Save runs.
    /// </summary>
    internal class GetDataExtendedOptionsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised without a null check, so the window must subscribe before Save or Cancel can run.
        /// </summary>
        public event EventHandler CloseWindow;
        public bool Canceled { get; set; } = true;

        private string deviceName = "";
        public string DeviceName
        {
            get { return deviceName; }
            set
            {
                deviceName = value;
                OnPropertyChanged("DeviceName");
            }
        }

        private List<string> deviceNames = new List<string>();
        /// <summary>
        /// The devices the device layer has found, "Other" last (then IpAddress and IpPort name it).
        /// </summary>
        public List<string> DeviceNames
        {
            get { return deviceNames; }
            set
            {
                deviceNames = value;
                OnPropertyChanged("DeviceNames");
            }
        }

        private string ipAddress = "";
        public string IpAddress { get { return ipAddress; } set { ipAddress = value; OnPropertyChanged("IpAddress"); } }
        private string ipPort = "";
        public string IpPort { get { return ipPort; } set { ipPort = value; OnPropertyChanged("IpPort"); } }
        private float weldDuration;
        public float WeldDuration { get { return weldDuration; } set { weldDuration = value; OnPropertyChanged("WeldDuration"); } }
        private float dataRate;
        public float DataRate { get { return dataRate; } set { dataRate = value; OnPropertyChanged("DataRate"); } }
        /// <summary>
        /// The trigger types offered; the selected one defaults to GPIO_0_IRQ and is held only as a
        /// string.
        /// </summary>
        public List<string> TriggerTypeList { get; set; } = new List<string> { "Manual", "Continuous", "TimingIRQ", "GPIO_0_IRQ", "GPIO_1_IRQ" };
        private string triggerType = "GPIO_0_IRQ";
        public string TriggerType { get { return triggerType; } set { triggerType = value; OnPropertyChanged("TriggerType"); } }
        /// <summary>
        /// Sample count and point interval both start at 1.
        /// </summary>
        private uint numberOfSamples = 1;
        public uint NumberOfSamples { get { return numberOfSamples; } set { numberOfSamples = value; OnPropertyChanged("NumberOfSamples"); } }
        private uint dataPointInterval = 1;
        public uint DataPointInterval { get { return dataPointInterval; } set { dataPointInterval = value; OnPropertyChanged("DataPointInterval"); } }

        /// <summary>
        /// Each row holds one channel id; the caller saves the ids in row order.
        /// </summary>
        public ObservableCollection<ProbeIDClass> ProbeName { get; set; } = new ObservableCollection<ProbeIDClass>();
        public ProbeIDClass SelectedProbe { get; set; }

        public GetDataExtendedOptionsViewModel()
        {
            // Without a device layer, DeviceNames stays the empty list it was created with.
            if (DataAcquisitionLayerStatic.DataAcquisitionLayer != null)
            {
                DeviceNames = DataAcquisitionLayerStatic.DataAcquisitionLayer.AvailableDeviceNames;
            }
            // A new row has an empty id until the user types one; Delete is enabled only while a
            // row is selected.
            AddProbeCommand = new RelayCommand(obj => ProbeName.Add(new ProbeIDClass()), obj => true);
            DeleteProbeCommand = new RelayCommand(obj => ProbeName.Remove(SelectedProbe), obj => SelectedProbe != null);
            SaveCommand = new RelayCommand(SaveCommandExecute, obj => true);
            // Cancel leaves Canceled true, so the caller discards the edits.
            CancelCommand = new RelayCommand(obj => CloseWindow(this, EventArgs.Empty), obj => true);
        }

        public ICommand AddProbeCommand { get; internal set; }
        public ICommand DeleteProbeCommand { get; internal set; }
        public ICommand SaveCommand { get; internal set; }
        public ICommand CancelCommand { get; internal set; }

        private void SaveCommandExecute(object obj)
        {
            // Cleared before closing, because the caller reads it once the dialog returns.
            Canceled = false;
            CloseWindow(this, EventArgs.Empty);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the handler first keeps a listener that unsubscribes between the check and
            // the call from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
