using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WeldMonitorCommonClasses;
using System.Net.Sockets;
using System.Diagnostics;
using System.Threading;
using System.Linq.Expressions;
using System.Net.NetworkInformation;
using WeldMonitorCommonClasses.Model;
using System.Runtime.InteropServices;
using System.IO;


namespace WeldMonitor.ViewModel
{
    public class EVRARIADaqBoard : IDataAcquistion, IDisposable
    {
        TcpClient _dataClient;
        public const int mainHeaderSize = 36;      // bytes
        public const int analogChannelHeaderSize = 68; // bytes
        public const int digitalChannelHeaderSize = 28;      // bytes
        public const int sourceSize = 16;     //bytes

        string _ipAddress = "192.168.0.22";
        string _ipPort = "3333";
        private string _nameOfTempFile = "EVRARIA.WeldMonitorDAQ";

        private int _timeoutInMS = 5000;  // timeout for waiting for packets
        private int _timeoutForPingInMS = 1000;  // timeout for ping

        private static List<string> _listOfChannelNames = new List<string>() { "A", "B", "C", "D" };   // we only have four channels of acquisition

        private List<string> _listOfChannelsToRecord = new List<string>()
            { "A||1", "B||1", "C||1", "D||1"}; // at this time we are retrieving all channels

        private DAQRecordParameters _recordingParameters = new DAQRecordParameters();

        private string _errorMessage = "";
        private bool _isRecordingInProgress = false;
        private bool _forceStopRecording = false;

        class LoggingMetaData
        {
            public int ScanNumber = 0;
            public int DeviceScanBacklog = 0;
            public int LjmScanBacklog = 0;
            public int Skipped = 0;
            public int TotalScans = 0;
            public double MaxValue = 0;

            public LoggingMetaData(int scanNumber, int deviceScanBacklog, 
                int ljmScanBacklog, int skipped, int totalScans, double maxValue)
            {
                ScanNumber = scanNumber;
                DeviceScanBacklog = deviceScanBacklog;
                LjmScanBacklog = ljmScanBacklog;
                Skipped = skipped;
                TotalScans = totalScans;
                MaxValue = maxValue;
            }
        }

        public EVRARIADaqBoard(string ipAddress, 
                           string ipPort,
                           int timeoutInMS,
                           Func<bool> stopTestFunc,
                           Func<DAQCallbackResult, DAQSTATUSCODES> progressReportFunc,
                           Func<DAQCallbackResult, DAQSTATUSCODES> calledOnCompletion,
                           bool isContinuousRecording)

        {
            _ipAddress = ipAddress;
            _ipPort = ipPort;
            _timeoutInMS = timeoutInMS;
            StopTestFunc = stopTestFunc;
            ProgressReportFunc = progressReportFunc;
            CalledOnCompletion = calledOnCompletion;
            _isContinuousRecording = isContinuousRecording;

        }

        public string ConnectionString
        {
            get
            {
                return _ipAddress;
            }
            set
            {
                _ipAddress = value;
            }
        }

        public string ConnectionString2
        {
            get
            {
                return _ipPort;
            }
            set
            {
                _ipPort = value;
            }
        }

        public int TimeoutInMS
        {
            get
            {
                return _timeoutInMS;
            }
            set
            {
                _timeoutInMS = value;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
        }


        private Func<DAQCallbackResult, DAQSTATUSCODES> _calledOnOnCompletion = null;
        public Func<DAQCallbackResult, DAQSTATUSCODES> CalledOnCompletion
        {
            get
            {
                return _calledOnOnCompletion;
            }
            set
            {
                _calledOnOnCompletion = value;
            }
        }

        private Func<DAQCallbackResult, DAQSTATUSCODES> _progressReportFunc = null;
        public Func<DAQCallbackResult, DAQSTATUSCODES> ProgressReportFunc
        {
            get
            {
                return _progressReportFunc;
            }
            set
            {
                _progressReportFunc = value;
            }
        }

        private Func<bool> _stopTestFunc = null;
        public Func<bool> StopTestFunc
        {
            get
            {
                return _stopTestFunc;
            }
            set
            {
                _stopTestFunc = value;
            }
        }

        private bool _dataClientIsConnected = false;

        private int _totalSamplesCollected = 0;
        private System.UInt32 _totalSamplesCollected0 = 0;
        private int _packetsReceivedCounter = 0;
        private int _dataPacketesReceivedCounter = 0;
        private int _callStopTestAndProgressEveryNthPacket = 100;

        private List<string> _devLog = new List<string>();


        public DAQSTATUSCODES TestForDAQDevicePresence()
        {
            return TestForDAQDevicePresenceStatic(_ipAddress, _ipPort, _timeoutForPingInMS);
        }

        public static DAQSTATUSCODES TestForDAQDevicePresenceStatic(
            string connectionString, string connectionType, int timeoutInMS)
        {
            DAQSTATUSCODES status = DAQSTATUSCODES.OK;

            byte[] sendBuf = new byte[512];
            bool success = false;
            IPStatus ipstatus = IPStatus.Success;
            System.Net.NetworkInformation.Ping ping =
                          new System.Net.NetworkInformation.Ping();
            try
            {
                PingReply reply = ping.Send(connectionString, timeoutInMS, sendBuf);
                ipstatus = reply.Status;
                string replyString = ipstatus.ToString();
                SLog("Result of Ping attempt: " + replyString);

                success = ipstatus == IPStatus.Success;

            }
            catch (Exception ex)
            {
                SLog("TestForDAQDevicePresenceStatic() exception calling ping.Send: " + ex.Message);
            }

            if (!success)
            {
                status = DAQSTATUSCODES.UNABLE_TO_OPEN_CONNECTION;
            }
            else
            {
                status = DAQSTATUSCODES.OK;
            }

            return status;
        }


        static private int _tempFileRotationIndex = 0;

        private bool _isContinuousRecording = false;

        string _pathToTempFile = "";
        public DAQSTATUSCODES Record()
        {

            DAQSTATUSCODES status = DAQSTATUSCODES.INITIALIZED;
            bool cancelled = false;

            // switch temp files between subsequent calls
            _tempFileRotationIndex %= 5;
            string pathToTempFile = FileUtilities.GetTempFileNameNotRandom(_nameOfTempFile,
                                                    _tempFileRotationIndex.ToString(), "tmp");
            _tempFileRotationIndex++;
            

            _forceStopRecording = false;
            Log("********************************");
            Log("Calling EVRARIADaqBoard.Record():");
            Log("Opening temp file: " + pathToTempFile);

            List<LoggingMetaData> metaList = new List<LoggingMetaData>();

            try
            {
                status = StartReceive(_ipAddress, _ipPort, pathToTempFile, _stopTestFunc, _progressReportFunc);
            }
            catch (Exception ex)
            {
                _isRecordingInProgress = false;
                Log("Exception caught in EVRARIADaqBoard.Record()");
                status = DAQSTATUSCODES.UNABLE_TO_OPEN_CONNECTION;
                HandleError(status, ex);
            }

            DAQCallbackResult callbackResult = new DAQCallbackResult(status,
                                  cancelled, pathToTempFile, _recordingParameters);

            if (CalledOnCompletion != null) CalledOnCompletion(callbackResult);

            return status;
        }


        public void StopRecording()
        {
            _forceStopRecording = true;
        }

        public void Cleanup()
        {
            _isRecordingInProgress = false;
            Disconnect();

        }

        private bool WaitBytesAvailable(int numBytes, int timeoutPeriodInMS, ref DAQSTATUSCODES statusForWaitBytes)
        {
            bool waitAborted = true;
            statusForWaitBytes = DAQSTATUSCODES.WAITING_FOR_PROBE_TO_RESPOND;

            if (ProgressReportFunc != null)
            {
                DAQCallbackResult dummyStatus = new DAQCallbackResult(statusForWaitBytes, false, null, _recordingParameters);
                ProgressReportFunc(dummyStatus);
            }

            int sleepTime = 100;
            int totalSleepTime = 0;

            bool canTimeout = timeoutPeriodInMS >= 0;
            int bytesAvailable = _dataClient.Available;

            while (bytesAvailable < numBytes)
            {
                Thread.Sleep(sleepTime);

                if (StopTestFunc != null)
                {
                    bool stopMe = StopTestFunc();
                    if (stopMe)
                    {
                        StopRecording();
                        statusForWaitBytes = DAQSTATUSCODES.RECORDING_FORCE_EXIT;
                        waitAborted = false;
                        break;
                    }
                }
                bool stopForTimeout = canTimeout && totalSleepTime > timeoutPeriodInMS;
                if (stopForTimeout)
                {
                    statusForWaitBytes = DAQSTATUSCODES.TIMEOUT_WHILE_WAITING_FOR_RESULT;
                    waitAborted = false;
                    break;
                }
                totalSleepTime += sleepTime;

                bytesAvailable = _dataClient.Available;
            }

            if (waitAborted)
            {
                statusForWaitBytes = DAQSTATUSCODES.OK;
            }
            return waitAborted;
        }

        private int GetLenOfHdrItem(byte[] item, int maxLen)
        {
            var x = item.TakeWhile(p => p != 0);
            if (x == null) return 0;
            return x.ToArray().Length;
        }


        public DAQSTATUSCODES Connect()
        {
            DAQSTATUSCODES status = DAQSTATUSCODES.OK;
            if (_dataClientIsConnected) return status;

            try
            {
                _dataClient = new TcpClient(_ipAddress, int.Parse(_ipPort));
                status = DAQSTATUSCODES.OK;
                _dataClientIsConnected = true;
                _isRecordingInProgress = true;



            }
            catch (Exception e)
            {
                status = DAQSTATUSCODES.UNABLE_TO_OPEN_CONNECTION;
                Log(e.Message);
                string message = "Error: connection to " + _ipAddress + " port " + _ipPort + " failed";
                Log(message);
                _errorMessage = message;
                _isRecordingInProgress = false;
            }

            return status;

        }

        public bool Disconnect()
        {
            bool retVal = true;
            if (!_dataClientIsConnected || _dataClient == null) return true;

            try
            {
                _isRecordingInProgress = false;
                _dataClientIsConnected = false;

                _dataClient.GetStream().Close();
                _dataClient.Client.Close();
                _dataClient.Close();


            }
            catch (Exception e)
            {
                Log(e.Message);
                retVal = false; ;
            }


            return retVal;
        }



        private DAQSTATUSCODES StartReceive(string ipaddr, string ipport, string pathToTempFile,
                                Func<bool> stopTestFunc, 
                                Func<DAQCallbackResult, DAQSTATUSCODES> progressReportFunc)
        {
            DAQSTATUSCODES status = DAQSTATUSCODES.WAITING_FOR_PROBE_TO_RESPOND;

            _isRecordingInProgress = stopTestFunc();

            DAQCallbackResult callbackResult = new DAQCallbackResult(DAQSTATUSCODES.WAITING_FOR_PROBE_TO_RESPOND, false, null, _recordingParameters);
            _recordingParameters.SamplesCollectedSoFar = 0;
            progressReportFunc(callbackResult);

            _pathToTempFile = pathToTempFile;

            DateTime sampleStartTime = DateTime.Now;

            try
            {

                using (Stream outputStream = File.Open(pathToTempFile, FileMode.Create))
                {

                    DAQCallbackResult logResult1 = new DAQCallbackResult("LoggingThread: Temp file opened.");
                    if (ProgressReportFunc != null) ProgressReportFunc(logResult1);

                    ProbeHeader hdr = new ProbeHeader();  // 36 bytes
                    ProbeHeader prevHdr = new ProbeHeader();

                    ChannelsDescription chDescr = null;
                    ChannelsDescription prevChDescr = null;
                    byte[] tempBuf = new byte[16384]; // 16 bytes * 1024 samples
                    uint[] dataBuffer = new uint[4194304];

                    int dataBufferPointer = 0;   // points to next available space in the data buffer

                    bool headerHasChanged = false;
                    int receivedBytes = 0;

                    int bytesRemained = 0;

                    _isRecordingInProgress = true;
                    Log("Writing samples to temp file: " + pathToTempFile);

                    // MAIN LOOP
                    DAQSTATUSCODES statusForWaitBytes = DAQSTATUSCODES.OK;
                    try
                    {
                        while (_dataClient != null && _dataClient.Connected && _isRecordingInProgress && !_forceStopRecording)
                        {
                            try
                            {
                                bool success =
                                    WaitBytesAvailable(mainHeaderSize, _timeoutInMS, ref statusForWaitBytes);

                                if (!success)
                                {
                                    string message = "LoggingThread: Forced exit or timed out while calling WaitBytesAvailable()";
                                    Log(message);
                                    if (ProgressReportFunc != null) ProgressReportFunc(new DAQCallbackResult(message));
                                    status = statusForWaitBytes;
                                    break;
                                }

                                Log("Recieved header bytes");

                                sampleStartTime = DateTime.Now;
                                receivedBytes = _dataClient.GetStream().Read(tempBuf, 0, mainHeaderSize);

                                dataBufferPointer = 0;

                                if (receivedBytes > 0)
                                {
                                    if (receivedBytes != Marshal.SizeOf<ProbeHeader>(hdr))
                                    {
                                        Log("Invalid header size = " + receivedBytes);
                                        _dataClient.GetStream().Close();
                                        break;
                                    }

                                    ProbeHeader hdrForWrite = new ProbeHeader();
                                    hdrForWrite.HeaderSizeBytes = get_uint32(tempBuf, 0);
                                    hdrForWrite.HeaderVersion = get_uint32(tempBuf, 1);
                                    hdrForWrite.DataType = (byte)get_uint32(tempBuf, 2);
                                    hdrForWrite.WordBytes = (byte)(get_uint32(tempBuf, 2) >> 8);
                                    if (hdrForWrite.WordBytes == 0) hdrForWrite.WordBytes = 2;
                                    hdrForWrite.SamplePeriodNs = get_uint32(tempBuf, 3);
                                    hdrForWrite.NumAnalogChan = get_uint32(tempBuf, 4);
                                    hdrForWrite.NumDigChan = get_uint32(tempBuf, 5);
                                    hdrForWrite.NumSamples = get_uint32(tempBuf, 6);
                                    hdrForWrite.SampleSizeBytes = get_uint32(tempBuf, 7);
                                    hdrForWrite.DataSizeBytes = get_uint32(tempBuf, 8);

                                    _recordingParameters.ConnectionString = ipaddr;
                                    _recordingParameters.ConnectionString2 = ipport;
                                    _recordingParameters.AnalogDataType = SampleDataType.UINT16;

                                    double samplePeriodInSeconds = hdrForWrite.SamplePeriodNs * 1e-9;
                                    double sampleRateInHz = 1.0 / samplePeriodInSeconds;

                                    _recordingParameters.SampleRateInHz =
                                        (int)(sampleRateInHz + 0.5);
                                    _recordingParameters.DurationInSeconds =
                                        hdrForWrite.NumSamples / sampleRateInHz;

                                    _recordingParameters.SamplingPeriodNs =
                                        (int)hdrForWrite.SamplePeriodNs;
                                    _recordingParameters.NumAnalogChan = (int)hdrForWrite.NumAnalogChan;
                                    _recordingParameters.CreationTime = sampleStartTime;
                                    _recordingParameters.ListOfChannelsToRecord = _listOfChannelsToRecord;


                                    #region handling headers

                                    if (hdrForWrite.NumAnalogChan == 0 && hdrForWrite.NumDigChan == 0)
                                    {
                                        status = DAQSTATUSCODES.INVALID_STREAM_HEADER;
                                        DAQCallbackResult failedStreamCallbackResult =
                                            new DAQCallbackResult(status, false);
                                        if (CalledOnCompletion != null) CalledOnCompletion(failedStreamCallbackResult);

                                        return status;
                                    }

                                    if (ProgressReportFunc != null)
                                    {
                                        string log = "Header received. Expecting " + hdrForWrite.NumSamples.ToString() + " samples @ " +
                                            (1 / (hdrForWrite.SamplePeriodNs*1e-9)).ToString() + "Hz";
                                        DAQCallbackResult headerLogResult = new DAQCallbackResult(log);
                                        ProgressReportFunc(headerLogResult);
                                    }
                                    

                                    _recordingParameters.SamplesCollectedSoFar = 0;
                                    DAQCallbackResult progressResult = new DAQCallbackResult(DAQSTATUSCODES.DATA_COLLECTING_SAMPLES,
                                                                                    false, null, _recordingParameters);
                                    if (ProgressReportFunc != null) ProgressReportFunc(progressResult);

                                    #endregion


                                    //next read the channels descriptions
                                    chDescr = new ChannelsDescription();

                                    #region handling analog headers


                                    if (hdrForWrite.NumAnalogChan != 0)
                                    {
                                        long analogHeaderBytes = (long)hdrForWrite.NumAnalogChan * 84;
                                        if (analogHeaderBytes > int.MaxValue)
                                        {
                                            Log("Invalid number of analog channels = " + hdrForWrite.NumAnalogChan);
                                            status = DAQSTATUSCODES.INVALID_STREAM_HEADER;
                                            break;
                                        }
                                        if (!WaitBytesAvailable((int)analogHeaderBytes, _timeoutInMS, ref statusForWaitBytes))
                                        {
                                            Log("LoggingThread: Forced exit or timed out while waiting for analog channel headers");
                                            status = statusForWaitBytes;
                                            break;
                                        }

                                        chDescr.AnalogHeaders = new AnalogHeader[hdrForWrite.NumAnalogChan];

                                        for (int n = 0; n < hdrForWrite.NumAnalogChan; n++)
                                        {
                                            try
                                            {
                                                chDescr.AnalogHeaders[n] = new AnalogHeader();
                                                receivedBytes = _dataClient.GetStream().Read(tempBuf, 0, 4);
                                                chDescr.AnalogHeaders[n].AnalogHeaderSize = BitConverter.ToUInt32(tempBuf, 0);

                                                if (chDescr.AnalogHeaders[n].AnalogHeaderSize != 0)
                                                {
                                                    receivedBytes += _dataClient.GetStream().Read(tempBuf, 0, 4);
                                                    chDescr.AnalogHeaders[n].Unsigned = (byte)(tempBuf[0] & 1);
                                                    chDescr.AnalogHeaders[n].DataWidth = tempBuf[1];

                                                    if (chDescr.AnalogHeaders[n].DataWidth == 0)
                                                    {
                                                        chDescr.AnalogHeaders[n].DataWidth = sourceSize;
                                                    }
                                                    Array.Clear(tempBuf, 0, 10);   // clear 
                                                    receivedBytes += _dataClient.GetStream().Read(tempBuf, 0, 4);

                                                    chDescr.AnalogHeaders[n].Units = string.Empty;

                                                    try
                                                    {
                                                        int unitLen = GetLenOfHdrItem(tempBuf, 4);
                                                        if (unitLen > 0)
                                                            chDescr.AnalogHeaders[n].Units = Encoding.ASCII.GetString(tempBuf, 0, unitLen);
                                                    }
                                                    catch
                                                    {
                                                    }


                                                    Array.Clear(tempBuf, 0, 20);   // clear 
                                                    receivedBytes += _dataClient.GetStream().Read(tempBuf, 0, 18);

                                                    string val = string.Empty;

                                                    try
                                                    {
                                                        int valLen = GetLenOfHdrItem(tempBuf, 18);
                                                        if (valLen > 0) val = Encoding.ASCII.GetString(tempBuf, 0, valLen);
                                                    }
                                                    catch
                                                    {
                                                    }

                                                    try
                                                    {
                                                        chDescr.AnalogHeaders[n].Scale = (float)double.Parse(val);
                                                    }
                                                    catch
                                                    {
                                                        chDescr.AnalogHeaders[n].Scale = 1f;
                                                    }

                                                    Array.Clear(tempBuf, 0, 20);   // clear 
                                                    receivedBytes += _dataClient.GetStream().Read(tempBuf, 0, 18);

                                                    val = string.Empty;
                                                    try
                                                    {
                                                        int valLen = GetLenOfHdrItem(tempBuf, 18);
                                                        if (valLen > 0) val = Encoding.ASCII.GetString(tempBuf, 0, valLen);
                                                    }
                                                    catch
                                                    {
                                                    }

                                                    try
                                                    {
                                                        chDescr.AnalogHeaders[n].Bias = (float)double.Parse(val);
                                                    }
                                                    catch
                                                    {
                                                        chDescr.AnalogHeaders[n].Bias = 0f;
                                                    }
                                                    receivedBytes += _dataClient.GetStream().Read(tempBuf, 0, 4);

                                                    chDescr.AnalogHeaders[n].SourceNameSize = BitConverter.ToUInt32(tempBuf, 0);
                                                    chDescr.AnalogHeaders[n].SourceName = string.Empty;

                                                    if (chDescr.AnalogHeaders[n].SourceNameSize == 0)
                                                        chDescr.AnalogHeaders[n].SourceName = string.Empty;
                                                    else
                                                    {
                                                        int sourceNameSize = (int)Math.Min(chDescr.AnalogHeaders[n].SourceNameSize, (uint)(tempBuf.Length - 1));
                                                        Array.Clear(tempBuf, 0, sourceNameSize + 1);   // clear 
                                                        receivedBytes += _dataClient.GetStream().Read(tempBuf, 0, sourceNameSize);
                                                        int sourceLen = GetLenOfHdrItem(tempBuf, sourceNameSize);
                                                        if (sourceLen > 0)
                                                            chDescr.AnalogHeaders[n].SourceName = Encoding.ASCII.GetString(tempBuf, 0, sourceLen);
                                                    }


                                                    int bytesToConsume = (int)(chDescr.AnalogHeaders[n].AnalogHeaderSize - receivedBytes);
                                                    if (bytesToConsume > 0)
                                                    {
                                                        receivedBytes += _dataClient.GetStream().Read(tempBuf, 0, Math.Min(bytesToConsume, tempBuf.Length));
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }


                                    }
                                    else
                                    {
                                        chDescr.AnalogHeaders = null;
                                    }

                                    #endregion

                                    #region handling digital headers
                                    try
                                    {
                                        if (hdrForWrite.NumDigChan != 0)
                                        {
                                            long digitalHeaderBytes = (long)hdrForWrite.NumDigChan * 44;
                                            if (digitalHeaderBytes > int.MaxValue)
                                            {
                                                Log("Invalid number of digital channels = " + hdrForWrite.NumDigChan);
                                                status = DAQSTATUSCODES.INVALID_STREAM_HEADER;
                                                break;
                                            }
                                            if (!WaitBytesAvailable((int)digitalHeaderBytes, _timeoutInMS, ref statusForWaitBytes))
                                            {
                                                Log("LoggingThread: Forced exit or timed out while waiting for digital channel headers");
                                                status = statusForWaitBytes;
                                                break;
                                            }

                                            chDescr.DigitalHeaders = new DigitalHeader[hdrForWrite.NumDigChan];

                                            for (int n = 0; n < hdrForWrite.NumDigChan; n++)
                                            {
                                                chDescr.DigitalHeaders[n] = new DigitalHeader();

                                                receivedBytes = _dataClient.GetStream().Read(tempBuf, 0, 4);

                                                chDescr.DigitalHeaders[n].DigitalHeaderSize = BitConverter.ToUInt32(tempBuf, 0);

                                                if (chDescr.DigitalHeaders[n].DigitalHeaderSize != 0)
                                                {
                                                    receivedBytes += _dataClient.GetStream().Read(tempBuf, 0, 4);
                                                    chDescr.DigitalHeaders[n].Invert = BitConverter.ToUInt32(tempBuf, 0);

                                                    receivedBytes += _dataClient.GetStream().Read(tempBuf, 0, 4);
                                                    chDescr.DigitalHeaders[n].SourceNameSize = BitConverter.ToUInt32(tempBuf, 0);
                                                    chDescr.DigitalHeaders[n].SourceName = string.Empty;

                                                    if (chDescr.DigitalHeaders[n].SourceNameSize == 0)
                                                        chDescr.DigitalHeaders[n].SourceName = string.Empty;
                                                    else
                                                    {
                                                        int sourceNameSize = (int)Math.Min(chDescr.DigitalHeaders[n].SourceNameSize, (uint)(tempBuf.Length - 1));
                                                        Array.Clear(tempBuf, 0, sourceNameSize + 1);   // clear 

                                                        receivedBytes += _dataClient.GetStream().Read(tempBuf, 0, sourceNameSize);
                                                        int sourceLen = GetLenOfHdrItem(tempBuf, sourceNameSize);
                                                        if (sourceLen > 0)
                                                            chDescr.DigitalHeaders[n].SourceName = Encoding.ASCII.GetString(tempBuf, 0, sourceLen);
                                                    }

                                                }

                                                long digitalBytesToConsume = (long)chDescr.DigitalHeaders[n].DigitalHeaderSize - receivedBytes;
                                                if (digitalBytesToConsume > 0)
                                                {
                                                    receivedBytes += _dataClient.GetStream().Read(tempBuf, 0, (int)Math.Min(digitalBytesToConsume, tempBuf.Length));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            chDescr.DigitalHeaders = null;
                                        }

                                    }
                                    catch
                                    {
                                    }

                                    int numAnalogChannelsToWrite = chDescr.AnalogHeaders == null ? 0 : chDescr.AnalogHeaders.Length;

                                    // build the list of channels for the DAQFileProcessor
                                    List<string> listOfChannelsGenerated = new List<string>();
                                    for (int n = 0; n < numAnalogChannelsToWrite; n++)
                                    {
                                        listOfChannelsGenerated.Add(chDescr.AnalogHeaders[n].SourceName);
                                    }

                                    callbackResult.ParametersUsedForRecording.NChannels = numAnalogChannelsToWrite;
                                    callbackResult.ParametersUsedForRecording.ListOfChannelsToRecord = listOfChannelsGenerated;

                                    for (int n = 0; n < numAnalogChannelsToWrite; n++)
                                    {
                                        callbackResult.ParametersUsedForRecording.Offset.Add(chDescr.AnalogHeaders[n].Bias);
                                        callbackResult.ParametersUsedForRecording.Scale.Add(chDescr.AnalogHeaders[n].Scale);
                                        callbackResult.ParametersUsedForRecording.Units.Add(chDescr.AnalogHeaders[n].Units);

                                    }

                                

                                    #endregion

                                    _totalSamplesCollected = 0;
                                    _totalSamplesCollected0 = 0;
                                    _packetsReceivedCounter = 0;

                                    bytesRemained = (int)hdrForWrite.DataSizeBytes;
                                    System.UInt32 bytesReceivedFromServer = 0;
                                    System.UInt32 bytesWrittenToFile = 0;
                                    int sampleSizeBytes = (int)hdrForWrite.SampleSizeBytes;
                                    int sampleSizeBytesInOutputFormat =
                                        SampleDataType.SizeOfTypeInBytes(2) * numAnalogChannelsToWrite;

                                    int samplingCheckInMS = 100;

                                    _packetsReceivedCounter = 0;

                                    byte[] writeBufWithOffsetDrift = new byte[128];
                                    double call_CALLBACK_progress_period = 1.0;  // in seconds
                                    double number_of_packets_per_second = 128 / sampleSizeBytes;
                                    double number_of_packets_between_call_CALLBACK_progress =
                                        call_CALLBACK_progress_period * sampleRateInHz;
                                    _callStopTestAndProgressEveryNthPacket = (int)(number_of_packets_between_call_CALLBACK_progress / number_of_packets_per_second);

                                    int nChecksForReceivedBytes = 0;
                                    #region handle reading. Write bytes

                                    while (bytesRemained > 0 && !_forceStopRecording)
                                    {

                                        #region read bytes
                                        if (bytesRemained >= 128)
                                        {
                                            int available = _dataClient.Available;

                                            if (_dataClient.Available >= 128)
                                            {
                                                bytesReceivedFromServer = (uint)_dataClient.GetStream().Read(tempBuf, 0, 128);

                                                if (bytesReceivedFromServer > 0)
                                                {
                                                    _packetsReceivedCounter++;
                                                    _dataPacketesReceivedCounter++;
                                                }
                                                available = 0;
                                            }
                                            else
                                            {
                                                Thread.Sleep(1);
                                                nChecksForReceivedBytes++;
#if !debug
                                                if (nChecksForReceivedBytes > samplingCheckInMS)
                                                {
                                                    nChecksForReceivedBytes = 0;
                                                    if (StopTestFunc != null)
                                                    {
                                                        bool stopMe = StopTestFunc();
                                                        if (stopMe)
                                                        {
                                                            status = DAQSTATUSCODES.RECORDING_FORCE_EXIT;
                                                            StopRecording();
                                                        }
                                                    }
                                                }
#endif // cannot call stopTest() and CALLBACK_progress two often
                                                continue;
                                            }

                                        }
                                        else
                                        {
                                            bytesReceivedFromServer = (System.UInt32)_dataClient.GetStream().Read(tempBuf, 0, bytesRemained);
                                            if (bytesReceivedFromServer > 0)
                                            {
                                                _packetsReceivedCounter++;
                                                _dataPacketesReceivedCounter++;
                                            }
                                        }

                                        #endregion

                                        if (bytesReceivedFromServer != 0)
                                        {
                                            UInt32 writeBufferOffset = 0;
                                            UInt32 bytesToWriteToFile = 0;
                                            for (int a = 0; a < bytesReceivedFromServer; a += 4)
                                            {
                                                bytesRemained -= 4;

                                                writeBufWithOffsetDrift[writeBufferOffset++] = (byte)(tempBuf[a]);

                                                writeBufWithOffsetDrift[writeBufferOffset++] = (byte)(tempBuf[a + 1]);
                                            }

                                            UInt32 strange = bytesReceivedFromServer / 16;
                                            _totalSamplesCollected0 += strange;

                                            bytesToWriteToFile = writeBufferOffset;
                                            if (bytesWrittenToFile + bytesToWriteToFile > hdrForWrite.DataSizeBytes)
                                                bytesToWriteToFile = hdrForWrite.DataSizeBytes - bytesWrittenToFile;

                                            outputStream.Write(writeBufWithOffsetDrift, 0, (int)bytesToWriteToFile);
                                            bytesWrittenToFile += bytesToWriteToFile;
                                            // how many samples do we have collected?
                                            _totalSamplesCollected = sampleSizeBytesInOutputFormat > 0 ? (int)bytesWrittenToFile / sampleSizeBytesInOutputFormat : 0;

                                            if (_packetsReceivedCounter == 1 || _packetsReceivedCounter % _callStopTestAndProgressEveryNthPacket == 0)
                                            {
                                                if (ProgressReportFunc != null)
                                                {
                                                    _recordingParameters.SamplesCollectedSoFar = _totalSamplesCollected;
                                                    progressResult =
                                                        new DAQCallbackResult(DAQSTATUSCODES.DATA_COLLECTING_SAMPLES,
                                                                                    false, null, _recordingParameters);
                                                    ProgressReportFunc(progressResult);
                                                }

                                                if (StopTestFunc != null)
                                                {
                                                    bool stopMe = StopTestFunc();
                                                    if (stopMe)
                                                    {
                                                        status = DAQSTATUSCODES.RECORDING_FORCE_EXIT;
                                                        StopRecording();
                                                        break;
                                                    }

                                                }

                                            }
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }

                                    #endregion 

                                    #region checking conditions
                                    if (!hdrForWrite.Equals(prevHdr) || !CompareHeaders(chDescr, prevChDescr))
                                    {
                                        Debug.WriteLine("** Samples received. ***");
                                        Debug.WriteLine("NumAnalogChan: " + hdrForWrite.NumAnalogChan);
                                        Debug.WriteLine("_packetsReceivedCounter: " + _packetsReceivedCounter);

                                        if (bytesRemained <= 0) status = DAQSTATUSCODES.OK;

                                        _recordingParameters.SamplesCollectedSoFar = _totalSamplesCollected;
                                        progressResult = new DAQCallbackResult(status, false, null, _recordingParameters);
                                        ProgressReportFunc(progressResult);

                                        prevHdr = hdrForWrite;
                                        prevChDescr = chDescr;

                                        headerHasChanged = true;
                                        break;
                                    }

                                    int digital = 0;
                                    if (hdrForWrite.NumDigChan != 0)
                                    {
                                        digital = 1;
                                    }
                               
                                    if (dataBufferPointer >= hdrForWrite.NumSamples * (hdrForWrite.NumAnalogChan + digital))
                                    {

                                        dataBufferPointer = 0;

                                        if (headerHasChanged)
                                        {
                                            headerHasChanged = false;
                                        }
                                    }

                                    #endregion
                                }
                            }
                            catch (Exception e)
                            {
                                if (_dataClient != null)
                                {
                                    if (_dataClient.Connected)
                                    {
                                        string message = "LoggingThread: Data receive failed." + e.Message;
                                        Log(message);
                                        logResult1 = new DAQCallbackResult(message);
                                        if (ProgressReportFunc != null) ProgressReportFunc(logResult1);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        string message = "LoggingThread: Exception in data gathering loop occurred.";
                        Log(message);
                        logResult1 = new DAQCallbackResult(message);
                        if (ProgressReportFunc != null) ProgressReportFunc(logResult1);
                    }

                }
                DAQCallbackResult logResult = new DAQCallbackResult("LoggingThread: Finished collecting data and closed temp file");
                if (ProgressReportFunc != null) ProgressReportFunc(logResult);
            }
            catch (Exception e)
            {
                Log(e.Message);
                string message = "LoggingThread: Unable to open temp file for writing.";
                Log(message);
                DAQCallbackResult logResult = new DAQCallbackResult(message);
                if (ProgressReportFunc != null) ProgressReportFunc(logResult);
                status = DAQSTATUSCODES.UNABLE_TO_CREATE_TEMP_FILE;
            }

            _isRecordingInProgress = false;
            return status;
        }

        private static bool CompareHeaders(ChannelsDescription chDescr, ChannelsDescription prevChDescr)
        {
            try
            {
                if (chDescr != null && prevChDescr != null)
                {
                    if (chDescr.AnalogHeaders != null && prevChDescr.AnalogHeaders != null)
                    {
                        if (chDescr.AnalogHeaders.Length != prevChDescr.AnalogHeaders.Length)
                            return false;

                        for (var i = 0; i < chDescr.AnalogHeaders.Length; i++)
                        {
                            if (chDescr.AnalogHeaders[i].Scale != prevChDescr.AnalogHeaders[i].Scale)
                                return false;
                            if (chDescr.AnalogHeaders[i].Bias != prevChDescr.AnalogHeaders[i].Bias)
                                return false;
                            if (chDescr.AnalogHeaders[i].Units != prevChDescr.AnalogHeaders[i].Units)
                                return false;
                            if (chDescr.AnalogHeaders[i].SourceName != prevChDescr.AnalogHeaders[i].SourceName)
                                return false;
                            if (chDescr.AnalogHeaders[i].Unsigned != prevChDescr.AnalogHeaders[i].Unsigned)
                                return false;
                        }

                        for (var i = 0; i < chDescr.DigitalHeaders.Length; i++)
                        {
                            if (chDescr.DigitalHeaders[i].Invert != prevChDescr.DigitalHeaders[i].Invert)
                                return false;
                            if (chDescr.DigitalHeaders[i].SourceName != prevChDescr.DigitalHeaders[i].SourceName)
                                return false;
                        }
                    }
                }
            }
            catch
            {
            }

            return true;
        }

        void Log(string message)
        {
            Debug.WriteLine(message);

        }

        static void SLog(string message)
        {
            Debug.WriteLine(message);

        }



        public void HandleError(DAQSTATUSCODES errorCode, Exception e)
        {
            Console.Out.WriteLine("LJMException: " + e.ToString());

            Console.Out.WriteLine(e.StackTrace);
            _errorMessage = e.ToString();
        }

        #region get methods
        uint get_uint32(byte[] arr, int n)
        {
            int val = n * 4;
            int b = (int)(arr[val] + (arr[val + 1] << 8) + (arr[val + 2] << 16) + (arr[val + 3] << 24));
            return (uint)b;
        }


        ushort get_uint16(byte[] arr, int n)
        {
            int val = n * 2;
            int b = arr[val] + (arr[val + 1] << 8);
            return (ushort)b;
        }

        #endregion

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            Cleanup();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Cleanup();
            }
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        unsafe public struct ProbeHeader
        {
            public UInt32 HeaderSizeBytes; //[4]
            public UInt32 HeaderVersion;  //[4]
            public byte DataType;  //[1]
            public byte WordBytes; //[1]
            public byte Pad0;  //[1]
            public byte Pad1;  //[1]
            public UInt32 SamplePeriodNs;  //[4]
            public UInt32 NumAnalogChan;  //[4]
            public UInt32 NumDigChan;  //[4]
            public UInt32 NumSamples;  //[4]
            public UInt32 SampleSizeBytes;  //[4]
            public UInt32 DataSizeBytes;  //[4]
        }


        unsafe class ChannelsDescription
        {
            public AnalogHeader[] AnalogHeaders;
            public DigitalHeader[] DigitalHeaders;

            public ChannelsDescription()
            {
            }
        }

        class DigitalHeader
        {
            //Digital Channel Header - variable length, but 28 bytes = 4 bytes + 7 uints
            //For each digital channel, n = 0..NumDigChan – 1

            public UInt32 DigitalHeaderSize; //[4] bytes<br />
            public UInt32 Invert; //[4] bytes<br />
            public UInt32 SourceNameSize; //[4] bytes<br />
            public string SourceName;  //[16] bytes<br />
        }
        class AnalogHeader
        {
            ////Analog Channel Header – variable length, but first 68 bytes are fixed length
            //For each analog channel, n = 0..NumAnalogChan – 1
            public UInt32 AnalogHeaderSize; //[4]
            public byte Unsigned; //[1]
            public byte DataWidth; //[1]
            public byte Pad0; //[1]
            public byte Pad1; //[1]
            public string Units; //[16]
            public float Scale; //[4]
            public float Bias; //[4]
            public UInt32 SourceNameSize; //[4]
            public string SourceName;//[16]

            public AnalogHeader()
            {
                Pad0 = 0;
                Pad1 = 0;
            }
        }
    }
}
