/*
 * Prepares and runs an operation list for a weld analysis, and answers questions about that list.
 * ExecuteAnalysis refreshes the current operations, then sets up an OperationsExecutor before
 * executing the list. The executor gets the serial port and network stream that OpenSerialPort and
 * OpenSocket stored in WeldMonitorState. It also gets a results display, which is either a window
 * on the second screen or a Graphs tab, plus the binary-result and constants windows. The check
 * methods without a suffix load the list from FileName into fList1, and UsingKvps then reads
 * fList1. Windows are created once, kept in WeldMonitorState, and set to null there when they
 * close.
 */
using OperationsCommon.Model;
using System;
using System.Collections.Generic;

using System.Linq;

using NLog;
using System.Windows;
using Operations.Model;
using OperationsCommon;
using System.Windows.Controls;
using System.Net.Sockets;
using System.Net;
using System.IO.Ports;
using WeldMonitorDataAcquisition;
using WeldMonitorCommonClasses.Model;
using System.Windows.Threading;
using System.Timers;
using WeldMonitorCommonClasses.ViewModel;
using System.Threading;
using WeldMonitorCommonClasses.Views;

namespace WeldMonitorDataAcquisition.Model
{
    public class AnalysisHelper
    {
        /// <summary>
        /// Passed unchanged to each OperationsExecutor as its UiContext.
        /// </summary>
        public SynchronizationContext UiContext { get; set; }
        /// <summary>
        /// Graph view model reused across runs. It is set the first time ExecuteAnalysis takes the
        /// single-screen path, and once set it is kept even if another graph tab's view model is
        /// found.
        /// </summary>
        public GraphContainerViewModel Gcvm { get; set; }
        public WeldMonitorState WeldMonitorState { get; set; }
        public Samplev1 Sample { get; set; }

        /// <summary>
        /// When true, ExecuteAnalysis uses the Graphs tab even when several screens are attached.
        /// </summary>
        private bool testingSingleScreen = false;

        /// <summary>
        /// Last operation list used. ExecuteAnalysis sets it from the current operations, and the
        /// file-loading checks set it from FileName. UsingKvps reads whichever was stored last, so
        /// one of those must run before it.
        /// </summary>
        List<OperationDiagramData> fList1;

        /// <summary>
        /// Path of the operations file read by RequiresDataAcquisition, UsesSerialPort and
        /// UsesSocket.
        /// </summary>
        public string FileName { get; set; }

        private static Logger logger = LogManager.GetCurrentClassLogger();

        public AnalysisHelper()
        {
        }

        /// <summary>
        /// Dropping the reference makes the next ExecuteAnalysis build a new results window instead
        /// of reusing a closed one.
        /// </summary>
        private void ResultsWindow_Closed(object sender, EventArgs e)
        {
            WeldMonitorState.ResultsWindow = null;

        }

        /// <summary>
        /// Maximizes after load, so the window fills the screen whose top-left corner
        /// ExecuteAnalysis placed it at.
        /// </summary>
        private void ResultsWindow_Loaded(object sender, EventArgs e)
        {
            WeldMonitorState.ResultsWindow.WindowState = System.Windows.WindowState.Maximized;
        }



        /// <summary>
        /// Clearing the state reference lets ExecuteAnalysis create and position a new binary
        /// results window next time.
        /// </summary>
        private void BinaryResultsWindow_Closed(object sender, EventArgs e)
        {
            WeldMonitorState.BinaryResultsWindow = null;
        }

        /// <summary>
        /// As with the binary results window, a closed constants window is recreated on the next
        /// run.
        /// </summary>
        private void ConstantsWindow_Closed(object sender, EventArgs e)
        {
            WeldMonitorState.ConstantsWindow = null;
        }

        /// <summary>
        /// Runs the current operation list once. Any exception from setup or execution is logged
        /// and not rethrown, so callers see no failure. Both dictionaries are passed through to the
        /// executor untouched.
        /// </summary>
        public void ExecuteAnalysis(Dictionary<string, string> operationParameters, Dictionary<string, string> autoincrementParameters)
        {
            try
            {
                if (WeldMonitorState.CurrentOperations != null)
                {
                    if (WeldMonitorState.CurrentOperations.UpdateOperationsList != null)
                    {
                        // execute the delegate to update Current Operations.  Needed in case there has been a barcode change event
                        WeldMonitorState.CurrentOperations.UpdateOperationsList();
                    }
                }

                // If CurrentOperations is null this throws, and the catch below logs it, so
                // nothing runs.
                fList1 = WeldMonitorState.CurrentOperations.OperationList;

                OperationsExecutor oe = new OperationsExecutor();
                oe.UiContext = UiContext;

                oe.SignalOn = DataAcquisitionLayerStatic.DataAcquisitionLayer.Signal;
                oe.SignalOff = DataAcquisitionLayerStatic.DataAcquisitionLayer.Signal;

                // CurrentSerialPort is set only after OpenSerialPort opens a port.
                // OutputNetworkStream is set only after OpenSocket connects.
                oe.ComPort = WeldMonitorState.CurrentSerialPort;
                oe.OutputNetworkStream = WeldMonitorState.OutputNetworkStream;

                System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
                // With two or more screens, results go to a standalone window at the top-left of
                // screens[1]. Otherwise they go to a Graphs tab in the main window.
                if (screens.Count() > 1 && testingSingleScreen == false)
                {
                    if (WeldMonitorState.ResultsWindow == null)
                    {
                        WeldMonitorState.ResultsWindow = new Window();
                        WeldMonitorState.ResultsWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                        WeldMonitorState.ResultsWindow.Left = screens[1].Bounds.Left;
                        WeldMonitorState.ResultsWindow.Top = screens[1].Bounds.Top;
                        WeldMonitorState.ResultsWindow.Closed += ResultsWindow_Closed;
                        WeldMonitorState.ResultsWindow.Loaded += ResultsWindow_Loaded;
                    }
                    oe.DisplayWindow = WeldMonitorState.ResultsWindow;  // put pass data to the graph window
                }
                else
                {
                    GraphContainerViewModel gcvm = null;

                    // Walks backward so RemoveAt does not shift indexes still to be visited. For
                    // example, removing index 3 of 5 leaves indexes 0 to 2 where they were.
                    for (int i = WeldMonitorState.Items.Count - 1; i >= 0; i--)
                    {
                        TabContentInfo tc = WeldMonitorState.Items[i];
                        if (tc.DeleteThis == true)
                        {
                            WeldMonitorState.Items.RemoveAt(i);
                        }
                    }

                    // Takes the first tab whose view model is a GraphContainerViewModel; gcvm
                    // stays null if there is none.
                    foreach (TabContentInfo w in WeldMonitorState.Items)
                    {
                        gcvm = w.CurrentViewModel as GraphContainerViewModel;
                        if (gcvm != null)
                        {
                            break;
                        }

                    }

                    // With no graph tab, this builds a view model, lets the display processor load
                    // it, and adds a new Graphs tab bound to it.
                    if (gcvm == null)
                    {
                        Gcvm = new GraphContainerViewModel();
                        WeldMonitorState.dataCollectionDisplayProcessor.LoadViewModel(Gcvm);
                        GraphContainer gc = new GraphContainer();

                        gc.DataContext = Gcvm;
                        WeldMonitorState.Items.Add(new TabContentInfo { CurrentUserControl = gc, CurrentViewModel = Gcvm, TabName = "Graphs" });
                    }
                    // Gcvm takes the found tab's model only when it was never set before.
                    if (Gcvm == null)
                    {
                        Gcvm = gcvm;
                    }

                    // Count is captured first and index 0 is removed each time, so every plot from
                    // the previous run goes. For example, 3 plots give three RemovePlot(0) calls.
                    int count = Gcvm.Plots.Count;
                    for (int j = 0; j < count; j++)
                    {
                        Gcvm.RemovePlot(0);
                    }

                    oe.Gcvm = Gcvm;
                }


                // Created once and kept in WeldMonitorState until closed. It is 320 wide and
                // pinned near the main window's top-right corner.
                if (WeldMonitorState.BinaryResultsWindow == null)
                {
                    WeldMonitorState.BinaryResultsWindow = new DisplayBinaryResult();

                    WeldMonitorState.BinaryResultsWindow.DataContext = new DisplayBinaryResultViewModel();
                    WeldMonitorState.BinaryResultsWindow.Width = 320;
                    WeldMonitorState.BinaryResultsWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                    double mainWindowLeft;
                    double mainWindowTop;
                    Window mainWindow = Application.Current.MainWindow;

                    // While a window is maximized, Window.Left and Top report the restore
                    // position. So the on-screen corner is read by reflection from Window's
                    // non-public _actualLeft and _actualTop fields.
                    if (mainWindow.WindowState == WindowState.Maximized)
                    {
                        var fi = typeof(Window).GetField("_actualLeft", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

                        mainWindowLeft = (double)fi.GetValue(mainWindow);
                        var fi2 = typeof(Window).GetField("_actualTop", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

                        mainWindowTop = (double)fi2.GetValue(mainWindow);
                    }
                    else
                    {
                        mainWindowLeft = mainWindow.Left;
                        mainWindowTop = mainWindow.Top;
                    }
                    double mainWindowWidth = mainWindow.ActualWidth;

                    // The right edge sits 9 inside the main window's right edge and 30 below its
                    // top. For example, left 0 and width 1920 give Left = 0 + 1920 - 320 - 9 =
                    // 1591.
                    WeldMonitorState.BinaryResultsWindow.Left = mainWindowLeft + mainWindowWidth - WeldMonitorState.BinaryResultsWindow.Width - 9;
                    WeldMonitorState.BinaryResultsWindow.Top = mainWindowTop + 30;

                    WeldMonitorState.BinaryResultsWindow.Closed += BinaryResultsWindow_Closed;
                }
                // The reused window's view model is cleared on the next line, so results from the
                // previous run are not shown.
                oe.BinaryResultDisplay = WeldMonitorState.BinaryResultsWindow as DisplayBinaryResult;

                (oe.BinaryResultDisplay.DataContext as DisplayBinaryResultViewModel).Clear();

                // Built and positioned the same way as the binary results window, so both open at
                // the same spot.
                if (WeldMonitorState.ConstantsWindow == null)
                {
                    WeldMonitorState.ConstantsWindow = new DisplayConstant();
                    WeldMonitorState.ConstantsWindow.DataContext = new DisplayConstantViewModel();
                    WeldMonitorState.ConstantsWindow.Width = 320;
                    WeldMonitorState.ConstantsWindow.WindowStartupLocation = WindowStartupLocation.Manual;

                    double mainWindowLeft;
                    double mainWindowTop;
                    Window mainWindow = Application.Current.MainWindow;

                    if (mainWindow.WindowState == WindowState.Maximized)
                    {
                        var fi = typeof(Window).GetField("_actualLeft", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

                        mainWindowLeft = (double)fi.GetValue(mainWindow);
                        var fi2 = typeof(Window).GetField("_actualTop", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

                        mainWindowTop = (double)fi2.GetValue(mainWindow);
                    }
                    else
                    {
                        mainWindowLeft = mainWindow.Left;
                        mainWindowTop = mainWindow.Top;
                    }

                    double mainWindowWidth = mainWindow.ActualWidth;

                    WeldMonitorState.ConstantsWindow.Left = mainWindowLeft + mainWindowWidth - WeldMonitorState.ConstantsWindow.Width - 9;
                    WeldMonitorState.ConstantsWindow.Top = mainWindowTop + 30;

                    WeldMonitorState.ConstantsWindow.Closed += ConstantsWindow_Closed;
                }
                // Its view model is cleared on the next line, as with the binary results display.
                oe.ConstantsDisplay = WeldMonitorState.ConstantsWindow as DisplayConstant;

                (oe.ConstantsDisplay.DataContext as DisplayConstantViewModel).Clear();

                oe.Sample = this.Sample;
                // Sample, service flag and parameters are copied onto the executor just before
                // Execute runs fList1.
                oe.CalledFromService = WeldMonitorState.CalledFromService;

                oe.OperationParameters = operationParameters;

                oe.AutoincrementParameters = autoincrementParameters;
                
                oe.Execute(fList1);

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

        }

        /// <summary>
        /// Loads operations from FileName into fList1, replacing any list stored earlier, then
        /// checks them.
        /// </summary>
        public bool RequiresDataAcquisition()
        {
            OperationsFile of = new OperationsFile();
            fList1 = of.LoadOperations(FileName);

            return RequiresDataAcquisition2(fList1);

        }
        /// <summary>
        /// Checks the in-memory current operations without touching fList1.
        /// </summary>
        public bool RequiresDataAcquisition1()
        {
            return RequiresDataAcquisition2(WeldMonitorState.CurrentOperations.OperationList);
        }

        /// <summary>
        /// Returns true as soon as an operation is named ReadData or GetDataExtended; an empty list
        /// gives false.
        /// </summary>
        public bool RequiresDataAcquisition2(List<OperationDiagramData> operationDiagramData)
        {
            bool returnValue = false;

            foreach (OperationDiagramData od in operationDiagramData)
            {
                if (od.OperationName == "ReadData" || od.OperationName == "GetDataExtended")
                {
                    returnValue = true;
                    break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Only the first SendSerialMessage operation opens a port. The result is true whenever
        /// such an operation exists, even if opening failed, because OpenSerialPort logs its own
        /// errors.
        /// </summary>
        public bool UsesSerialPort()
        {
            bool returnValue = false;

            OperationsFile of = new OperationsFile();
            fList1 = of.LoadOperations(FileName);

            foreach (OperationDiagramData od in fList1)
            {
                if (od.OperationName == "SendSerialMessage")
                {
                    returnValue = true;
                    OpenSerialPort(od);
                    break;
                }
            }

            return returnValue;

        }

        /// <summary>
        /// Same search over the current operations, leaving fList1 unchanged.
        /// </summary>
        public bool UsesSerialPort1()
        {
            bool returnValue = false;

            foreach (OperationDiagramData od in WeldMonitorState.CurrentOperations.OperationList)
            {
                if (od.OperationName == "SendSerialMessage")
                {
                    returnValue = true;
                    OpenSerialPort(od);
                    break;
                }
            }

            return returnValue;

        }

        /// <summary>
        /// Only the first SendSocketMessage operation connects. A true result does not mean the
        /// connection worked, because OpenSocket logs its own failures.
        /// </summary>
        public bool UsesSocket()
        {
            bool returnValue = false;

            OperationsFile of = new OperationsFile();
            fList1 = of.LoadOperations(FileName);

            foreach (OperationDiagramData od in fList1)
            {
                if (od.OperationName == "SendSocketMessage")
                {
                    returnValue = true;
                    OpenSocket(od);
                    break;
                }
            }

            return returnValue;

        }

        public bool UsesSocket1()
        {
            bool returnValue = false;

            foreach (OperationDiagramData od in WeldMonitorState.CurrentOperations.OperationList)
            {
                if (od.OperationName == "SendSocketMessage")
                {
                    returnValue = true;
                    OpenSocket(od);
                    break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Builds a port from the operation's parameters. All seven keys below are read by indexer,
        /// so a missing one throws. The error is logged and CurrentSerialPort is left as it was.
        /// </summary>
        public void OpenSerialPort(OperationDiagramData f1)
        {
            try
            {
                SerialPort serialPort = new SerialPort();

                serialPort.PortName = f1.Parameters["SerialPortName"];
                serialPort.BaudRate = Convert.ToInt32(f1.Parameters["SerialPortBaudRate"]);
                // Any parity text other than Odd or Even gives None.
                switch (f1.Parameters["SerialPortParity"])
                {
                    case "Odd":
                        serialPort.Parity = Parity.Odd;
                        break;
                    case "Even":
                        serialPort.Parity = Parity.Even;
                        break;
                    default:
                        serialPort.Parity = Parity.None;
                        break;
                }
                serialPort.DataBits = Convert.ToInt32(f1.Parameters["SerialPortDataBits"]);
                // Stop bits are given as a number: 0 maps to None, 2 to Two, and anything else to
                // One.
                switch (Convert.ToInt32(f1.Parameters["SerialPortStopBits"]))
                {
                    case 0:
                        serialPort.StopBits = StopBits.None;
                        break;
                    case 2:
                        serialPort.StopBits = StopBits.Two;
                        break;
                    default:
                        serialPort.StopBits = StopBits.One;
                        break;
                }
                // Unrecognised handshake names give None.
                switch (f1.Parameters["SerialPortHandshake"])
                {
                    case "RTS":
                        serialPort.Handshake = Handshake.RequestToSend;
                        break;
                    case "RTS XOn/XOff":
                        serialPort.Handshake = Handshake.RequestToSendXOnXOff;
                        break;
                    case "XOn/XOff":
                        serialPort.Handshake = Handshake.XOnXOff;
                        break;
                    default:
                        serialPort.Handshake = Handshake.None;
                        break;
                }
                // Only the exact, case-sensitive text True enables RTS.
                if (f1.Parameters["SerialPortRTSEnable"] == "True")
                {
                    serialPort.RtsEnable = true;
                }
                else
                {
                    serialPort.RtsEnable = false;
                }

                serialPort.Open();

                // Stored only after Open succeeds, so a failed open leaves the previous port in
                // place.
                WeldMonitorState.CurrentSerialPort = serialPort;
            }
            catch (Exception ex)
            {

                logger.Error(ex);

            }
        }

        /// <summary>
        /// Connects a TCP client to the operation's IpAddress and IpPort. Errors such as an
        /// unparsable address or port are logged.
        /// </summary>
        public void OpenSocket(OperationDiagramData f1)
        {
            try
            {
                string ipAddress = f1.Parameters["IpAddress"];
                string Port = f1.Parameters["IpPort"];

                TcpClient tcpc = new TcpClient();
                // The client is stored before connecting, so it stays in state even if Connect
                // fails. Only the stream waits for a successful connection.
                WeldMonitorState.OutputTcpClient = tcpc;
                tcpc.Connect(IPAddress.Parse(ipAddress), Convert.ToInt32(Port));

                if (tcpc.Connected)
                {

                    WeldMonitorState.OutputNetworkStream = tcpc.GetStream();

                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

        }

        /// <summary>
        /// True if any operation in fList1 takes a value from the interface.
        /// </summary>
        public bool UsingKvps()
        {
            bool returnValue = false;

            foreach (OperationDiagramData od in fList1)
            {
                // For each operation the checks go in order. A WeldDurationFromInterface key
                // decides alone, so ReadFromKvp on the same operation is not read.
                // Convert.ToBoolean accepts True or False in any letter case.
                if (od.Parameters.ContainsKey("WeldDurationFromInterface"))
                {
                    string s = od.Parameters["WeldDurationFromInterface"];
                    if (Convert.ToBoolean(s))
                    {
                        returnValue = true;
                        break;
                    }
                }
                else if (od.Parameters.ContainsKey("ReadFromKvp"))
                {
                    string s = od.Parameters["ReadFromKvp"];
                    if (Convert.ToBoolean(s))
                    {
                        returnValue = true;
                        break;
                    }
                }
                else if (od.OperationName == "EnterWaveformProperties")
                {
                    // This applies to EnterWaveformProperties with neither key: any parameter
                    // value containing the text Interface counts. The break leaves only the inner
                    // loop, but the result is already true.
                    foreach (string s in od.Parameters.Values)
                    {
                        if (s.Contains("Interface"))
                        {
                            returnValue = true;
                            break;
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Builds one AutoIncrementValue for each EnterWaveformProperties parameter whose
        /// pipe-separated value has True in field 3. It reads
        /// WeldMonitorStateStatic.WeldMonitorState, not the WeldMonitorState property.
        /// </summary>
        public List<AutoIncrementValue> FindAutoIncrementValues()
        {
            List<AutoIncrementValue> returnValue = new List<AutoIncrementValue>();
            foreach (OperationDiagramData od in WeldMonitorStateStatic.WeldMonitorState.CurrentOperations.OperationList)
            {
                if (od.OperationName == "EnterWaveformProperties")
                {
                    foreach (string s in od.Parameters.Keys)
                    {
                        string p = od.Parameters[s];
                        string[] p2 = p.Split('|');
                        // Fields 4 to 7 are starting value, increment, interval and restart value,
                        // and each is read only if present. For example, a|b|c|True|10|2 gives
                        // StartingValue 10 and IncrementValue 2, and leaves the other two unset.
                        if (p2.Length > 3)
                        {
                            bool Interface;
                            // Text that is not a boolean parses as false, so that parameter is
                            // skipped.
                            bool.TryParse(p2[3], out Interface);
                            if (Interface)
                            {
                                AutoIncrementValue aiv = new AutoIncrementValue
                                {
                                    DisplayName = s
                                };
                                if (p2.Length > 4)
                                {

                                    int iv;
                                    // A non-integer field is stored as 0, because TryParse sets iv
                                    // to 0 when it fails.
                                    int.TryParse(p2[4], out iv);
                                    aiv.StartingValue = iv;
                                }
                                if (p2.Length > 5)
                                {

                                    int iv;
                                    int.TryParse(p2[5], out iv);
                                    aiv.IncrementValue = iv;
                                }
                                if (p2.Length > 6)
                                {

                                    int iv;
                                    int.TryParse(p2[6], out iv);
                                    aiv.IncrementInterval = iv;
                                }
                                if (p2.Length > 7)
                                {

                                    int iv;
                                    int.TryParse(p2[7], out iv);
                                    aiv.RestartValue = iv;
                                }
                                returnValue.Add(aiv);
                            }

                        }
                    }
                }
            }
            return returnValue;
        }

    }
}
