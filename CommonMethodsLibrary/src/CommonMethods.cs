using System;
using System.Linq;
using DataAcquisitionLayer.Model;
using Operations.Model;
using WeldMonitorCommonClasses.Model;

namespace CommonMethodsLibrary
{
    /// <summary>
    /// What the remote-control services (TCP/IP commands and web services) do: load and start the
    /// current analysis, set its operation parameters, and report the device layer's status.
    /// </summary>
    public class CommonMethods
    {
        private BusinessLogic businessLogic;

        private AnalysisHelper analysisHelper = new AnalysisHelper();

        /// <param name="businessLogic">the handler of the device layer's events; it runs an analysis
        /// that reads no acquired data</param>
        public CommonMethods(BusinessLogic businessLogic)
        {
            this.businessLogic = businessLogic;
        }

        /// <summary>
        /// Loads the named operations (file path without extension) into the current operations,
        /// then finds their variables and waveform properties, as the load dialog does.
        /// </summary>
        public string LoadOpsFile(string operationsId)
        {
            var state = WeldMonitorStateStatic.WeldMonitorState;
            var loaded = state.CurrentOperations.LoadOperations(operationsId, state.CalledFromService);
            if (loaded)
            {
                VariableRepository.FindVariables(state.CurrentOperations.OperationList);
                WaveformPropertyRepository.FindWaveformPropertyOperations(state.CurrentOperations.OperationList);
            }
            return loaded.ToString();
        }

        public bool SetOperationParameter(int sequenceNumber, string key, string value)
        {
            return OperationParameterRepository.SetOperationParameter(sequenceNumber, key, value);
        }

        public bool ClearOperationParameters()
        {
            return OperationParameterRepository.ClearOperationParameters();
        }

        /// <summary>
        /// Runs the current operations: an analysis that reads data sets the device its reading
        /// operation names (unless it is set already) and starts acquisition with that operation's
        /// settings, and each end of sample then runs it; any other runs at once. False when no
        /// operations are loaded, or when the analysis reads data and its device is not online.
        /// </summary>
        public bool StartOperationSequence()
        {
            var state = WeldMonitorStateStatic.WeldMonitorState;
            if (!state.CurrentOperations.OperationsLoaded)
            {
                return false;
            }

            if (analysisHelper.RequiresDataAcquisition(state.CurrentOperations.OperationList))
            {
                // The operation that reads the data names the device and holds the acquisition
                // settings; the weld duration from an operation parameter is read by BusinessLogic
                // at each sample.
                var dataOperation = state.CurrentOperations.OperationList.First(o => o.OperationName == "ReadData" || o.OperationName == "GetDataExtended");
                string deviceName, ipAddress, ipPort;
                DataAcquisitionParameters dataAcquisitionParameters;
                if (dataOperation.OperationName == "ReadData")
                {
                    var readData = new ReadData();
                    readData.LoadParameters(dataOperation.Parameters);
                    state.WeldDurationFromOperationParameter = readData.WeldDurationFromOperationParameter;
                    state.WeldDurationParameterId = readData.WeldDurationParameterId;
                    deviceName = readData.DeviceName;
                    ipAddress = readData.IpAddress;
                    ipPort = readData.IpPort;
                    dataAcquisitionParameters = readData.DataAcquisitionParameters;
                }
                else
                {
                    var getDataExtended = new GetDataExtended();
                    getDataExtended.LoadParameters(dataOperation.Parameters);
                    state.WeldDurationFromOperationParameter = false;
                    deviceName = getDataExtended.DeviceName;
                    ipAddress = getDataExtended.IpAddress;
                    ipPort = getDataExtended.IpPort;
                    dataAcquisitionParameters = getDataExtended.DataAcquisitionParameters;
                }

                var dataAcquisitionLayer = DataAcquisitionLayerStatic.DataAcquisitionLayer;
                bool deviceIsSet = deviceName == "Other"
                    ? dataAcquisitionLayer.DeviceId == deviceName && dataAcquisitionLayer.AreDeviceSettingsEqual(deviceName, ipAddress, ipPort)
                    : dataAcquisitionLayer.DeviceId == deviceName;
                if (!string.IsNullOrEmpty(deviceName) && !deviceIsSet)
                {
                    try
                    {
                        if (deviceName == "Other")
                        {
                            dataAcquisitionLayer.SetDevice(deviceName, ipAddress, ipPort);
                        }
                        else
                        {
                            dataAcquisitionLayer.SetDevice(deviceName);
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                if (!dataAcquisitionLayer.IsDeviceOnline)
                {
                    return false;
                }
                dataAcquisitionLayer.DataAcquisitionParameters = dataAcquisitionParameters;
                state.SettingsMenuIsEnabled = false;
                state.IsDataAcquisitionInProgress = true;
                dataAcquisitionLayer.StartDataAcquisition();
            }
            else
            {
                businessLogic.EndOfSample(this, EventArgs.Empty);
            }
            return true;
        }

        public bool StopOperationSequence()
        {
            DataAcquisitionLayerStatic.DataAcquisitionLayer.StopDataAcquisition();
            return true;
        }

        public bool GetZeroConfThreadRunning()
        {
            return Instrumentation.ZeroConfPollingRunning;
        }

        public bool GetDeviceOnlineThreadRunning()
        {
            return Instrumentation.DeviceOnlineCheckRunning;
        }

        /// <summary>
        /// The check the device online thread makes next: an offline device is connected to, an
        /// online one pinged.
        /// </summary>
        public string GetDeviceOnlineThreadCheckType()
        {
            return DataAcquisitionLayerStatic.DataAcquisitionLayer.IsDeviceOnline ? "Ping" : "Connect";
        }

        public bool GetDeviceIdSet()
        {
            return !string.IsNullOrEmpty(DataAcquisitionLayerStatic.DataAcquisitionLayer.DeviceId);
        }

        public bool GetDeviceInfoSet()
        {
            return Instrumentation.DeviceInfoSet;
        }

        public bool GetDeviceOnlineOfflineStatus()
        {
            return DataAcquisitionLayerStatic.DataAcquisitionLayer.IsDeviceOnline;
        }

        /// <summary>
        /// The oldest message of the debug log not yet read; "" when there is none.
        /// </summary>
        public string GetLogMessage()
        {
            return DebugLog.DebugLog.GetNext();
        }

        public bool GetSftpClientConnectedStatus()
        {
            return Instrumentation.SftpClientConnected;
        }
    }
}
