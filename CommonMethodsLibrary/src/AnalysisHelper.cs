/*
 * Runs one analysis pass over a finished sample on the UI thread and shows its results.
 * ExecuteAnalysis clears the previous plots and result lists. When the operation list holds a send
 * operation, it opens a serial port or a TCP connection. It creates the small binary-result,
 * constant and execution-time windows that the list's display operations ask for, and hands all of
 * these, with the sample and its variable dictionaries, to the shared OperationsExecutor. After
 * Execute returns, it rewrites variable names in the stored result buckets to indexed keys and
 * opens the plot window, while the outputs are closed once the executor raises
 * OperationsCompleted.
 */
using DataAcquisitionLayer.Model;
using NLog;
using Operations.Model;
using OperationsCommon.Model;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.Views;
using WeldMonitorCommonClasses.ViewModel;
using System.Windows.Forms;
using OperationParametersDictionary = System.Collections.Generic.Dictionary<string, string>;
using OperationVariablesDictionary = System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.Dictionary<string, string>>;
using VariableListDictionary = System.Collections.Generic.Dictionary<string, string>;

namespace CommonMethodsLibrary
{
    public class AnalysisHelper
    {
        /// <summary>
        /// Static, so every AnalysisHelper instance writes to the one NLog logger named after this
        /// class.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set only here; ExecuteAnalysis picks between its two plot-window branches by this value.
        /// </summary>
        private bool testingSingleScreen = false;

        /// <summary>
        /// Graph container view model that ExecuteAnalysis clears and hands to the executor;
        /// BusinessLogic sets it while it is null, and ExecuteAnalysis keeps an existing value
        /// across runs.
        /// </summary>
        public GraphContainerViewModel Gcvm { get; set; }
        /// <summary>
        /// ExecuteAnalysis reads this when the posted call runs, not when it was posted, so it
        /// holds whatever sample BusinessLogic assigned last.
        /// </summary>
        public Samplev1 Sample { get; set; }

        public AnalysisHelper()
        {

        }

        /// <summary>
        /// Clearing the shared reference on close lets later code see that the plot window is gone
        /// instead of holding a closed window.
        /// </summary>
        private void ResultsWindow_Closed(object sender, EventArgs e)
        {
            WeldMonitorStateStatic.WeldMonitorState.ResultsWindow = null;
        }

        /// <summary>
        /// Maximizing on Loaded, after CreateResultsWindow has put the window's top-left corner on
        /// the chosen screen, fills that screen rather than the main one.
        /// </summary>
        private void ResultsWindow_Loaded(object sender, EventArgs e)
        {
            WeldMonitorStateStatic.WeldMonitorState.ResultsWindow.WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Same rule as ResultsWindow_Closed, for the binary result window.
        /// </summary>
        private void BinaryResultsWindow_Closed(object sender, EventArgs e)
        {
            WeldMonitorStateStatic.WeldMonitorState.BinaryResultsWindow = null;
        }

        /// <summary>
        /// Same rule as ResultsWindow_Closed, for the constants window.
        /// </summary>
        private void ConstantsWindow_Closed(object sender, EventArgs e)
        {
            WeldMonitorStateStatic.WeldMonitorState.ConstantsWindow= null;
        }

        /// <summary>
        /// Same rule as ResultsWindow_Closed, for the execution time window.
        /// </summary>
        private void DisplayExecutionTimeWindow_Closed(object sender, EventArgs e)
        {
            WeldMonitorStateStatic.WeldMonitorState.DisplayExecutionTimeWindow = null;
        }

        /// <summary>
        /// Entry point for SynchronizationContext.Post, which passes a single object. Any argument
        /// other than the three-dictionary tuple leaves tuple null and throws on the next line.
        /// </summary>
        public void ExecuteAnalysis(
            object obj)
        {
            var tuple = obj as Tuple<OperationParametersDictionary, OperationVariablesDictionary, VariableListDictionary>;
            var operationParameters = tuple.Item1;
            var variableNamesAndValues = tuple.Item2;
            var listVariableNamesAndValues = tuple.Item3;
            // The items are unpacked in the order BusinessLogic built the tuple: operation
            // parameters, waveform variables keyed by Guid, then list variables.
            ExecuteAnalysis(operationParameters, variableNamesAndValues, listVariableNamesAndValues);
        }

        /// <summary>
        /// Places the results window on the second screen when there is one, else on the only one.
        /// </summary>
        private void CreateResultsWindow(
            Screen[] screens)
        {
            // Replaces the shared reference; Manual startup location makes the Left and Top
            // assigned below decide where the window opens.
            WeldMonitorStateStatic.WeldMonitorState.ResultsWindow = new Window();
            WeldMonitorStateStatic.WeldMonitorState.ResultsWindow.WindowStartupLocation = WindowStartupLocation.Manual;

            Screen screen = screens.Length > 1 ? screens[1] : screens[0];
            WeldMonitorStateStatic.WeldMonitorState.ResultsWindow.Left = screen.Bounds.Left;
            WeldMonitorStateStatic.WeldMonitorState.ResultsWindow.Top = screen.Bounds.Top;
            
            WeldMonitorStateStatic.WeldMonitorState.ResultsWindow.Closed += ResultsWindow_Closed;
            WeldMonitorStateStatic.WeldMonitorState.ResultsWindow.Loaded += ResultsWindow_Loaded;

            // The window becomes the static Graphics.plts, and a new display processor replaces
            // Graphics.dcdp, so code using these statics afterwards draws into this window.
            Graphics.plts = WeldMonitorStateStatic.WeldMonitorState.ResultsWindow;
            Graphics.dcdp = new DataCollectionDisplayProcessor();

            // The container gets a fresh view model, which is loaded into the new processor before
            // Show, so the window opens already bound.
            GraphContainer gc = new GraphContainer();
            gc.Name = "MonitorGraphContainer";
            Graphics.plts.Content = gc;

            var gcvm = new GraphContainerViewModel();
            gc.DataContext = gcvm;
            Graphics.dcdp.LoadViewModel(gcvm);
 
            // Show returns at once; the plots are drawn later by the event that ExecuteAnalysis
            // queues on this window's dispatcher.
            Graphics.plts.Show();
        }

        private void CreateBinaryResultsWindow()
        {
            // Gets its own view model; its Closed handler clears the shared reference, and the
            // window is placed at the main window's top-right corner before it is shown.
            WeldMonitorStateStatic.WeldMonitorState.BinaryResultsWindow = new WeldMonitorCommonClasses.Views.DisplayBinaryResult();

            var brvm = new DisplayBinaryResultViewModel();
            WeldMonitorStateStatic.WeldMonitorState.BinaryResultsWindow.DataContext = brvm;

            WeldMonitorStateStatic.WeldMonitorState.BinaryResultsWindow.Closed += BinaryResultsWindow_Closed;

            PositionAndSizeWindow(WeldMonitorStateStatic.WeldMonitorState.BinaryResultsWindow);

            WeldMonitorStateStatic.WeldMonitorState.BinaryResultsWindow.Show();
        }

        private void CreateConstantsWindow()
        {
            // Unlike the other two small windows, this one is not shown here; ExecuteAnalysis
            // shows it in the queued action after the constant results event has been raised.
            WeldMonitorStateStatic.WeldMonitorState.ConstantsWindow = new WeldMonitorCommonClasses.Views.DisplayConstant();

            var brvm = new DisplayConstantViewModel();
            WeldMonitorStateStatic.WeldMonitorState.ConstantsWindow.DataContext = brvm;

            WeldMonitorStateStatic.WeldMonitorState.ConstantsWindow.Closed += ConstantsWindow_Closed;

            PositionAndSizeWindow(WeldMonitorStateStatic.WeldMonitorState.ConstantsWindow);
        }

        private void CreateDisplayExecutionTimeWindow()
        {
            // Built the same way as the binary result window, with its own view model and Closed
            // handler, then shown at once.
            WeldMonitorStateStatic.WeldMonitorState.DisplayExecutionTimeWindow = new DisplayExecutionTime();

            var etvm = new DisplayExecutionTimeViewModel();
            WeldMonitorStateStatic.WeldMonitorState.DisplayExecutionTimeWindow.DataContext = etvm;
            
            WeldMonitorStateStatic.WeldMonitorState.DisplayExecutionTimeWindow.Closed += DisplayExecutionTimeWindow_Closed;

            PositionAndSizeWindow(WeldMonitorStateStatic.WeldMonitorState.DisplayExecutionTimeWindow);

            WeldMonitorStateStatic.WeldMonitorState.DisplayExecutionTimeWindow.Show();
        }

        /// <summary>
        /// Gives the window a width of 320 and puts it near the main window's top-right corner.
        /// Width is set first because the Left calculation subtracts it. Example: a main window at
        /// left 0, top 0 with actual width 1920 gives Left = 0 + 1920 - 320 - 9 = 1591 and Top = 0
        /// + 30 = 30.
        /// </summary>
        private void PositionAndSizeWindow(
            Window window)
        {
            window.Width = 320;

            window.WindowStartupLocation = WindowStartupLocation.Manual;

            double actualLeft;
            double actualTop;

            var misterWindow = System.Windows.Application.Current.MainWindow;

            // For a maximized WPF window, Left and Top report the restore position, so the
            // position actually shown is read from Window's non-public _actualLeft and _actualTop
            // fields by reflection.
            if (misterWindow.WindowState == WindowState.Maximized)
            {
                var aLeft = typeof(Window).GetField("_actualLeft",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                actualLeft = (double)aLeft.GetValue(misterWindow);
                var aTop = typeof(Window).GetField("_actualTop",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                actualTop = (double)aTop.GetValue(misterWindow);
            }
            else
            {
                actualLeft = misterWindow.Left;
                actualTop = misterWindow.Top;
            }

            // ActualWidth is the rendered width, used for both the maximized and the normal case.
            var width = misterWindow.ActualWidth;

            window.Left = actualLeft
                + width
                - window.Width
                - 9;

            window.Top = actualTop + 30;
        }

        /// <summary>
        /// Returns true at the first operation named ReadData or GetDataExtended; an empty list
        /// gives false.
        /// </summary>
        public bool RequiresDataAcquisition(List<OperationDiagramData> operationDiagramData)
        {
            bool requiresDataAcquisition = false;

            foreach (var data in operationDiagramData)
            {
                if (data.OperationName == "ReadData" ||
                    data.OperationName == "GetDataExtended")
                {
                    requiresDataAcquisition = true;
                    break;
                }
            }

            return requiresDataAcquisition;
        }

        /// <summary>
        /// Opens the port from the first SendSerialMessage operation's parameters only; later ones
        /// are not used for the port. The result is true even when opening fails, because
        /// OpenSerialPort logs its own errors.
        /// </summary>
        public bool UsesSerialPort()
        {
            bool usesSerialPort = false;

            foreach (var data in WeldMonitorStateStatic.WeldMonitorState.CurrentOperations.OperationList)
            {
                if (data.OperationName == "SendSerialMessage")
                {
                    usesSerialPort = true;
                    OpenSerialPort(data);
                    break;
                }
            }

            return usesSerialPort;
        }

        /// <summary>
        /// Opens the connection from the first SendSocketMessage operation only, and returns true
        /// even when connecting fails, since OpenSocket logs its own errors.
        /// </summary>
        public bool UsesSocket()
        {
            bool usesSocket = false;

            foreach (var data in WeldMonitorStateStatic.WeldMonitorState.CurrentOperations.OperationList)
            {
                if (data.OperationName == "SendSocketMessage")
                {
                    usesSocket = true;
                    OpenSocket(data);
                    break;
                }
            }

            return usesSocket;
        }

        /// <summary>
        /// Builds and opens a port from the operation's parameter strings. A missing key, a
        /// non-numeric baud rate, data bits or stop bits, or a failed Open throws inside the try
        /// and is logged. CurrentSerialPort is assigned only after Open succeeds, so a failure
        /// leaves it as it was.
        /// </summary>
        public void OpenSerialPort(OperationDiagramData f1)
        {
            try
            {
                var serialPort = new SerialPort();

                serialPort.PortName = f1.Parameters["SerialPortName"];
                serialPort.BaudRate = Convert.ToInt32(f1.Parameters["SerialPortBaudRate"]);

                // Case-sensitive match: "Odd" and "Even" set that parity, and any other text gives
                // no parity.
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

                // Stop bits are read as a number: 0 and 2 map to their enum values, and any other
                // number, such as 1 or 3, gives one stop bit.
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

                // Any handshake text other than the three listed gives no handshake.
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

                // Only the exact text "True" turns RTS on; "true" or an empty string leaves it
                // off.
                if (f1.Parameters["SerialPortRTSEnable"] == "True")
                {
                    serialPort.RtsEnable = true;
                }
                else
                {
                    serialPort.RtsEnable = false;
                }

                // A read or write to a stalled device throws TimeoutException after 100
                // milliseconds instead of waiting indefinitely.
                serialPort.ReadTimeout = 100;
                serialPort.WriteTimeout = 100;

                serialPort.Open();

                WeldMonitorStateStatic.WeldMonitorState.CurrentSerialPort = serialPort;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Connects a TcpClient to the address and port in the operation's parameters.
        /// IPAddress.Parse accepts only a literal address, not a host name. A bad address, a bad
        /// port or a refused connection throws, is logged, and leaves OutputNetworkStream
        /// unchanged.
        /// </summary>
        public void OpenSocket(OperationDiagramData f1)
        {
            try
            {
                var ipAddressHost = f1.Parameters["IpAddress"];
                var ipPort = f1.Parameters["IpPort"];

                var client = new TcpClient();
                // The client is stored before Connect, so CloseOutputs can close it even when
                // connecting fails.
                WeldMonitorStateStatic.WeldMonitorState.OutputTcpClient = client;
                client.Connect(IPAddress.Parse(ipAddressHost), Convert.ToInt32(ipPort));

                if (client.Connected)
                {
                    WeldMonitorStateStatic.WeldMonitorState.OutputNetworkStream = client.GetStream();
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Closes only the outputs that the flags report for this run; each one is null-checked
        /// because opening it may have failed.
        /// </summary>
        private void CloseOutputs(bool usesSerialPort, bool usesSocket)
        {
            // Close serial port if it is open
            if (usesSerialPort)
            {
                WeldMonitorStateStatic.WeldMonitorState.CurrentSerialPort?.Close();
                WeldMonitorStateStatic.WeldMonitorState.CurrentSerialPort = null;
            }

            // Close socket if it is open
            if (usesSocket)
            {
                // The stream is closed before the client that owns it.
                WeldMonitorStateStatic.WeldMonitorState.OutputNetworkStream?.Close();
                WeldMonitorStateStatic.WeldMonitorState.OutputTcpClient?.Close();
                WeldMonitorStateStatic.WeldMonitorState.OutputTcpClient = null;
            }
        }

        /// <summary>
        /// Runs on the UI thread, where BusinessLogic posts it, so the windows created here belong
        /// to the main UI thread's dispatcher.
        /// </summary>
        public void ExecuteAnalysis(
            OperationParametersDictionary operationParameters,
            OperationVariablesDictionary operationVariablesWithValues,
            VariableListDictionary operationListVariablesWithValues)
        {
            GraphContainerViewModel gc = null;
            WeldMonitorStateStatic.WeldMonitorState.TabContents.RemoveDeletedTabs();
            // If no tab holds a graph container, a new one is added and its view model loaded into
            // the display processor. If one is found while Gcvm is already set, Gcvm keeps its
            // earlier value; the found container is used only when Gcvm is null.
            gc= WeldMonitorStateStatic.WeldMonitorState.TabContents.FindGraphContainer();
            if (gc == null)
            {
                this.Gcvm = WeldMonitorStateStatic.WeldMonitorState.TabContents.AddGraphContainer();
                WeldMonitorStateStatic.WeldMonitorState.DataCollectionDisplayProcessor.LoadViewModel(this.Gcvm);
            }
            if (this.Gcvm == null)
            {
                this.Gcvm = gc;
            }


            // Count is read once and index 0 is removed that many times, which empties the list
            // without skipping entries as it shrinks. Example: 3 plots give three RemovePlot(0)
            // calls.
            var numberOfPlots = this.Gcvm.Plots.Count;
            for (int i = 0; i < numberOfPlots; i++)
            {
                this.Gcvm.RemovePlot(0);
            }
            // Fresh processor for this run; CreateResultsWindow later replaces it again with one
            // that is loaded with the plot window's view model.
            Graphics.dcdp = new DataCollectionDisplayProcessor();


            // The executor gets the same view model that was just cleared.
            WeldMonitorStateStatic.WeldMonitorState.OperationsExecutor.Gcvm = this.Gcvm;

            // Read once here and passed to CreateResultsWindow at the end.
            Screen[] screens = System.Windows.Forms.Screen.AllScreens;

            bool usesBinaryResultOperation = false;
            bool usesConstantOperation = false;
            bool usesDisplayExecutionTimeOperation = false;

            // Clear the contents of the display results control.
            WeldMonitorStateStatic.WeldMonitorState.PreviousAnalysisResults.DisplayResult.Clear();

            WeldMonitorStateStatic.WeldMonitorState.ConstantsDisplay.Clear();

            // Open serial port if SendSerialMessage is a selected analysis operation
            var usesSerialPort = UsesSerialPort();

            // Open a socket if SendSocketMessage is a selected analysis operation
            var usesSocket = UsesSocket();

            // The display operations of this analysis name the results windows to open. They are
            // opened before the operations run, so that the executor hands them to the operations.
            foreach (var operation in WeldMonitorStateStatic.WeldMonitorState.CurrentOperations.OperationList)
            {
                // One entry per operation, in list order; a name that appears twice adds two
                // entries, which the flags below treat the same as one.
                WeldMonitorStateStatic.WeldMonitorState.PreviousAnalysisResults.DisplayResult.Add(new DisplayResultItem { ComponentType = operation.OperationName });
            }

            // Determine if there are any constant, binary result, or display execution time items
            // in the results to display.
            foreach (var item in WeldMonitorStateStatic.WeldMonitorState.PreviousAnalysisResults.DisplayResult)
            {

                // Each flag is only ever turned on, by an exact match with the operation name.
                if (item.ComponentType == "DisplayBinaryResult")
                {
                    usesBinaryResultOperation = true;
                }
                if (item.ComponentType == "DisplayConstant")
                {
                    usesConstantOperation = true;
                }
                if (item.ComponentType == "DisplayExecutionTime")
                {   
                    usesDisplayExecutionTimeOperation = true;
                }
            }

            // Display plots and binary results if the operations includes results to be displayed.
            WeldMonitorStateStatic.WeldMonitorState.ResultsWindow = null;               
            // All four references are cleared before any window is created, so only windows made
            // in this run are reached through the shared state and handed to the executor.
            WeldMonitorStateStatic.WeldMonitorState.BinaryResultsWindow = null;
            WeldMonitorStateStatic.WeldMonitorState.ConstantsWindow = null;
            WeldMonitorStateStatic.WeldMonitorState.DisplayExecutionTimeWindow = null;

            if (usesBinaryResultOperation)
            {
                CreateBinaryResultsWindow();

                // ExecuteAnalysis itself runs on this dispatcher's thread, so InvokeAsync only
                // queues the action; the results event is raised after ExecuteAnalysis has
                // returned, and so after Execute has been started.
                WeldMonitorStateStatic.WeldMonitorState.BinaryResultsWindow.Dispatcher.InvokeAsync(() =>
                {
                    // Display the binary results display vm with the analysis results
                    WeldMonitorStateStatic.WeldMonitorState.PluginEvents.RaiseBinaryAnalysisResultsEvent();
                }
                );
            }

            if (usesConstantOperation)
            {
                CreateConstantsWindow();

                WeldMonitorStateStatic.WeldMonitorState.ConstantsWindow.Dispatcher.InvokeAsync(() =>
                {
                    WeldMonitorStateStatic.WeldMonitorState.PluginEvents.RaiseConstantAnalysisResultsEvent();
                    // The window is shown only after its results event has been raised.
                    WeldMonitorStateStatic.WeldMonitorState.ConstantsWindow.Show();
                }
                );
            }

            if (usesDisplayExecutionTimeOperation)
            {
                CreateDisplayExecutionTimeWindow();

                WeldMonitorStateStatic.WeldMonitorState.DisplayExecutionTimeWindow.Dispatcher.InvokeAsync(() =>
                {
                    WeldMonitorStateStatic.WeldMonitorState.PluginEvents.RaiseDisplayExecutionTimeAnalysisResultsEvent();
                }
                );
            }

            // Execute the operations in the List<Operations>.
            int result = 1;
            // Execute returns no result, so result stays 1 and the display step always runs, also
            // after a failure inside Execute.
            try
            {
                // A direct cast: an executor of another type throws InvalidCastException, which
                // the catch below logs, and then no operations run.
                var operationsExecutor = (OperationsExecutor)WeldMonitorStateStatic.WeldMonitorState.OperationsExecutor;
                operationsExecutor.Sample = Sample;
                operationsExecutor.OperationParameters = operationParameters;
                operationsExecutor.WaveformPropertyInfo = operationVariablesWithValues;
                operationsExecutor.VariableValues = operationListVariablesWithValues;
                // The port and stream may be null when opening failed or when no send operation
                // exists; the executor receives them as they are.
                operationsExecutor.ComPort = WeldMonitorStateStatic.WeldMonitorState.CurrentSerialPort;
                operationsExecutor.OutputNetworkStream = WeldMonitorStateStatic.WeldMonitorState.OutputNetworkStream;
                // Each as-cast gives null when that window was not created for this run.
                operationsExecutor.BinaryResultDisplay = WeldMonitorStateStatic.WeldMonitorState.BinaryResultsWindow as WeldMonitorCommonClasses.Views.DisplayBinaryResult;
                operationsExecutor.ConstantsDisplay = WeldMonitorStateStatic.WeldMonitorState.ConstantsWindow as WeldMonitorCommonClasses.Views.DisplayConstant;
                operationsExecutor.ExecutionTimeDisplay = WeldMonitorStateStatic.WeldMonitorState.DisplayExecutionTimeWindow as WeldMonitorCommonClasses.Views.DisplayExecutionTime;
                // Execute returns while the operations still run, so the serial port and socket they
                // write to are closed once all of them have completed.
                EventHandler closeOutputs = null;
                // The handler removes itself first, so a later run on the same executor does not
                // close this run's outputs again. It is declared as null beforehand so the lambda
                // can refer to itself.
                closeOutputs = (sender, e) =>
                {
                    operationsExecutor.OperationsCompleted -= closeOutputs;
                    CloseOutputs(usesSerialPort, usesSocket);
                };
                operationsExecutor.OperationsCompleted += closeOutputs;
                operationsExecutor.Execute(WeldMonitorStateStatic.WeldMonitorState.CurrentOperations.OperationList);
            }
            catch (Exception ex)
            {
                logger.Error("Exception executing operations");
                logger.Error(ex);
            }

            // Display the results
            if (result != -1)
            {
                WeldMonitorStateStatic.WeldMonitorState.PreviousAnalysisResults.IsAnalysisResultsAvailable = true;

                // Get variable with the highest index
                int variableKeyWithHighestIndex = operationVariablesWithValues.GetVariableKeyWithHighestIndex();
                // Both indexes come from this run's dictionaries and become the prefix of every
                // reference rewritten below.
                int listVariableKeyWithHighestIndex = operationListVariablesWithValues.GetVariableKeyWithHighestIndex();

                
                // Rewrites each plain variable name in the stored shapes to an indexed key: when
                // the repository gives a key above 0, the name becomes index, dash, key. Example:
                // highest index 3 and key 7 turn a name into "3-7". A key of 0 or less leaves the
                // name unchanged, and empty names are skipped.
                foreach (var bucket in WeldMonitorStateStatic.WeldMonitorState.PreviousAnalysisResults.Buckets)
                {
                    foreach (var scatterPlot in bucket.ScatterPlots)
                    {
                        if (!string.IsNullOrEmpty(scatterPlot.XAxisVariable))
                        {
                            var key = VariableRepository.GetKeyForVariableName(scatterPlot.XAxisVariable);
                            if (key > 0)
                            {
                                scatterPlot.XAxisVariable = variableKeyWithHighestIndex + "-" + key;
                            }
                        }
                        if (!string.IsNullOrEmpty(scatterPlot.YAxisVariable))
                        {
                            var key = VariableRepository.GetKeyForVariableName(scatterPlot.YAxisVariable);
                            if (key > 0)
                            {
                                scatterPlot.YAxisVariable = variableKeyWithHighestIndex + "-" + key;
                            }
                        }
                    }

                    foreach (var horizontalLine in bucket.HorizontalLines)
                    {
                        if (!string.IsNullOrEmpty(horizontalLine.HorizontalLineStartYAxisVariable))
                        {
                            var key = VariableRepository.GetKeyForVariableName(horizontalLine.HorizontalLineStartYAxisVariable);
                            if (key > 0)
                            {
                                horizontalLine.HorizontalLineStartYAxisVariable = (variableKeyWithHighestIndex + "-" + key);
                            }
                        }
                    }

                    foreach (var verticalLine in bucket.VerticalLines)
                    {
                        if (!string.IsNullOrEmpty(verticalLine.VerticalLineStartYAxisVariable))
                        {
                            var key = VariableRepository.GetKeyForVariableName(verticalLine.VerticalLineStartYAxisVariable);
                            if (key > 0)
                            {
                                verticalLine.VerticalLineStartYAxisVariable = (variableKeyWithHighestIndex + "-" + key);
                            }
                        }
                    }

                    foreach (var box in bucket.Boxes)
                    {
                        if (box.BoxTopLeftXAxisVariable != "")
                        {
                            var key= VariableRepository.GetKeyForVariableName(box.BoxTopLeftXAxisVariable);
                            if (key > 0)
                            {
                                box.BoxTopLeftXAxisVariable = (variableKeyWithHighestIndex + "-" + key);
                            }
                            
                        }
                        if (box.BoxTopLeftYAxisVariable != "")
                        {
                            var key = VariableRepository.GetKeyForVariableName(box.BoxTopLeftYAxisVariable);
                            if (key > 0)
                            {
                                box.BoxTopLeftYAxisVariable = (variableKeyWithHighestIndex + "-" + key);
                            }
                        }
                        if (box.BoxBottomRightXAxisVariable != "")
                        {
                            var key = VariableRepository.GetKeyForVariableName(box.BoxBottomRightXAxisVariable);
                            if (key > 0)
                            {
                                box.BoxBottomRightXAxisVariable = (variableKeyWithHighestIndex + "-" + key);
                            }
                        }
                        if (box.BoxBottomRightYAxisVariable != "")
                        {
                            var key = VariableRepository.GetKeyForVariableName(box.BoxBottomRightYAxisVariable);
                            if (key > 0)
                            {
                                box.BoxBottomRightYAxisVariable = (variableKeyWithHighestIndex + "-" + key);
                            }
                        }
                    }

                    foreach (var rectangle in bucket.Rectangles)
                    {
                        if (!string.IsNullOrEmpty(rectangle.RectangleTopLeftXAxisVariable))
                        {
                            var key= VariableRepository.GetKeyForVariableName(rectangle.RectangleTopLeftXAxisVariable);
                            if (key > 0)
                            {
                                rectangle.RectangleTopLeftXAxisVariable = (variableKeyWithHighestIndex + "-" + key);
                            }
                        }
                        if (!string.IsNullOrEmpty(rectangle.RectangleTopLeftYAxisVariable))
                        {
                            var key = VariableRepository.GetKeyForVariableName(rectangle.RectangleTopLeftYAxisVariable);
                            if (key > 0)
                            {
                                rectangle.RectangleTopLeftYAxisVariable = (variableKeyWithHighestIndex + "-" + key);
                            }
                        }
                        if (!string.IsNullOrEmpty(rectangle.RectangleBottomRightXAxisVariable))
                        {
                            var key = VariableRepository.GetKeyForVariableName(rectangle.RectangleBottomRightXAxisVariable);
                            if (key > 0)
                            {
                                rectangle.RectangleBottomRightXAxisVariable = (variableKeyWithHighestIndex + "-" + key);
                            }
                        }
                        if (!string.IsNullOrEmpty(rectangle.RectangleBottomRightYAxisVariable))
                        {
                            var key = VariableRepository.GetKeyForVariableName(rectangle.RectangleBottomRightYAxisVariable);
                            if (key > 0)
                            {
                                rectangle.RectangleBottomRightYAxisVariable = (variableKeyWithHighestIndex + "-" + key);
                            }
                        }
                    }
                }

                // Update the variable reference for the list plots.
                foreach (var bucket in WeldMonitorStateStatic.WeldMonitorState.PreviousAnalysisResults.Buckets)
                {
                    // This pass runs after the scalar pass over the same fields. The list
                    // repository therefore sees the values the first pass left or rewrote, and a
                    // match takes the list index as prefix. Example: list index 2 and key 5 give
                    // "2-5".
                    foreach (var scatterPlot in bucket.ScatterPlots)
                    {
                        if (!string.IsNullOrEmpty(scatterPlot.XAxisVariable))
                        {
                            var key = ListVariableRepository.GetKeyListForVariableName(scatterPlot.XAxisVariable);
                            if (key > 0)
                            {
                                scatterPlot.XAxisVariable = (listVariableKeyWithHighestIndex + "-" + key);
                            }
                        }
                        if (!string.IsNullOrEmpty(scatterPlot.YAxisVariable))
                        {
                            var key = ListVariableRepository.GetKeyListForVariableName(scatterPlot.YAxisVariable);
                            if (key > 0)
                            {
                                scatterPlot.YAxisVariable = (listVariableKeyWithHighestIndex + "-" + key);
                            }
                        }
                    }

                    foreach (var horizontalLine in bucket.HorizontalLines)
                    {
                        if (!string.IsNullOrEmpty(horizontalLine.HorizontalLineStartYAxisVariable))
                        {
                            var key = ListVariableRepository.GetKeyListForVariableName(horizontalLine.HorizontalLineStartYAxisVariable);
                            if (key > 0)
                            {
                                horizontalLine.HorizontalLineStartYAxisVariable = (listVariableKeyWithHighestIndex + "-" + key);
                            }
                        }
                    }

                    foreach (var verticalLine in bucket.VerticalLines)
                    {
                        if (!string.IsNullOrEmpty(verticalLine.VerticalLineStartYAxisVariable))
                        {
                            var key = ListVariableRepository.GetKeyListForVariableName(verticalLine.VerticalLineStartYAxisVariable);
                            if (key > 0)
                            {
                                verticalLine.VerticalLineStartYAxisVariable = (listVariableKeyWithHighestIndex + "-" + key);
                            }
                        }
                    }

                    foreach (var box in bucket.Boxes)
                    {
                        if (box.BoxTopLeftXAxisVariable != "")
                        {
                            var key= ListVariableRepository.GetKeyListForVariableName(box.BoxTopLeftXAxisVariable);
                            if (key > 0)
                            {
                                box.BoxTopLeftXAxisVariable=(listVariableKeyWithHighestIndex + "-" + key);
                            }
                        }
                        if (box.BoxTopLeftYAxisVariable != "")
                        {
                            var key = ListVariableRepository.GetKeyListForVariableName(box.BoxTopLeftYAxisVariable);
                            if (key > 0)
                            {
                                box.BoxTopLeftYAxisVariable=(listVariableKeyWithHighestIndex + "-" + key);
                            }
                        }

                        if (box.BoxBottomRightXAxisVariable != "")
                        {
                            var key = ListVariableRepository.GetKeyListForVariableName(box.BoxBottomRightXAxisVariable);
                            if (key > 0)
                            {
                                box.BoxBottomRightXAxisVariable=(listVariableKeyWithHighestIndex + "-" + key);
                            }
                        }
                        if (box.BoxBottomRightYAxisVariable != "")
                        {
                            var key = ListVariableRepository.GetKeyListForVariableName(box.BoxBottomRightYAxisVariable);
                            if (key > 0)
                            {
                                box.BoxBottomRightYAxisVariable=(listVariableKeyWithHighestIndex + "-" + key);
                            }
                        }
                    }

                    foreach (var rectangle in bucket.Rectangles)
                    {
                        if (!string.IsNullOrEmpty(rectangle.RectangleTopLeftXAxisVariable))
                        {
                            var key = ListVariableRepository.GetKeyListForVariableName(rectangle.RectangleTopLeftXAxisVariable);
                            if (key > 0)
                            {
                                rectangle.RectangleTopLeftXAxisVariable=(listVariableKeyWithHighestIndex + "-" + key);
                            }
                        }
                        if (!string.IsNullOrEmpty(rectangle.RectangleTopLeftYAxisVariable))
                        {
                            var key = ListVariableRepository.GetKeyListForVariableName(rectangle.RectangleTopLeftYAxisVariable);
                            if (key > 0)
                            {
                                rectangle.RectangleTopLeftYAxisVariable=(listVariableKeyWithHighestIndex + "-" + key);
                            }
                        }
                        if (!string.IsNullOrEmpty(rectangle.RectangleBottomRightXAxisVariable))
                        {
                            var key = ListVariableRepository.GetKeyListForVariableName(rectangle.RectangleBottomRightXAxisVariable);
                            if (key > 0)
                            {
                                rectangle.RectangleBottomRightXAxisVariable=(listVariableKeyWithHighestIndex + "-" + key);
                            }
                        }
                        if (!string.IsNullOrEmpty(rectangle.RectangleBottomRightYAxisVariable))
                        {
                            var key = ListVariableRepository.GetKeyListForVariableName(rectangle.RectangleBottomRightYAxisVariable);
                            if (key > 0)
                            {
                                rectangle.RectangleBottomRightYAxisVariable=(listVariableKeyWithHighestIndex + "-" + key);
                            }
                        }
                    }
                }


                // Either branch creates the plot window and queues the scatter-plot event, with
                // the buckets, on its dispatcher.
                if (testingSingleScreen)
                {
                    CreateResultsWindow(screens);

                    WeldMonitorStateStatic.WeldMonitorState.ResultsWindow.Dispatcher.InvokeAsync(() =>
                    {
                        // Display the results of executing the analysis.
                        WeldMonitorStateStatic.WeldMonitorState.PluginEvents.RaisePlotScatterPlotAnalysisResults2Event(WeldMonitorStateStatic.WeldMonitorState.PreviousAnalysisResults.Buckets);
                    }
                    );
                }
                else
                {
                    logger?.Debug("before create results window");
                    CreateResultsWindow(screens);

                    // Queued like the small windows' events, so the buckets are plotted after
                    // ExecuteAnalysis returns, with the key rewrites above already applied.
                    WeldMonitorStateStatic.WeldMonitorState.ResultsWindow.Dispatcher.InvokeAsync(() =>
                    {
                        // Display the results of executing the analysis.
                        WeldMonitorStateStatic.WeldMonitorState.PluginEvents.RaisePlotScatterPlotAnalysisResults2Event(WeldMonitorStateStatic.WeldMonitorState.PreviousAnalysisResults.Buckets);
                    }
                    );
                }

            }
        }

    }


}
