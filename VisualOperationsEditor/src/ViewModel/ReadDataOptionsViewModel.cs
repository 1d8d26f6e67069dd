using System;
using DataAcquisitionLayer.Model;

namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// Model for the Get Data options dialog: the acquisition options plus where the weld duration
    /// comes from. While the dialog is open the device list follows the device layer.
    /// </summary>
    internal class ReadDataOptionsViewModel : GetDataExtendedOptionsViewModel
    {
        private bool fixedWeldDuration = true;
        public bool FixedWeldDuration { get { return fixedWeldDuration; } set { fixedWeldDuration = value; OnPropertyChanged("FixedWeldDuration"); } }
        private bool weldDurationFromOperationParameter = false;
        public bool WeldDurationFromOperationParameter { get { return weldDurationFromOperationParameter; } set { weldDurationFromOperationParameter = value; OnPropertyChanged("WeldDurationFromOperationParameter"); } }
        private string weldDurationParameterId = "";
        public string WeldDurationParameterId { get { return weldDurationParameterId; } set { weldDurationParameterId = value; OnPropertyChanged("WeldDurationParameterId"); } }

        public ReadDataOptionsViewModel()
        {
            if (DataAcquisitionLayerStatic.DataAcquisitionLayer != null)
            {
                DataAcquisitionLayerStatic.DataAcquisitionLayer.DeviceNameListChanged += OnDeviceNameListChanged;
            }
        }

        private void OnDeviceNameListChanged(object sender, EventArgs e)
        {
            DeviceNames = DataAcquisitionLayerStatic.DataAcquisitionLayer.AvailableDeviceNames;
        }

        /// <summary>
        /// Handles the window's Closed event, however the window was closed.
        /// </summary>
        public void OnWindowClosed(object sender, EventArgs e)
        {
            if (DataAcquisitionLayerStatic.DataAcquisitionLayer != null)
            {
                DataAcquisitionLayerStatic.DataAcquisitionLayer.DeviceNameListChanged -= OnDeviceNameListChanged;
            }
        }
    }
}
