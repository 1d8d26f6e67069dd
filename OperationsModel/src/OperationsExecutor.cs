/*
 * Turns a list of diagram nodes into operation objects, wires each to its inputs and to the UI,
 * serial, socket or I/O resources it needs, and runs them through an Invoker. Execute first builds
 * every ExecutableOperationData, which also records whether any node acquires data. It then runs
 * FunctionSetup on each operation against the full list, so inputs can be resolved by guid, and
 * queues each operation as a command before starting them. A background thread waits for every
 * operation's task, logs and optionally displays the elapsed time, shows warnings from the shared
 * OperationsMessages list and a completion box when neither acquiring data nor called from a
 * service, and finally raises OperationsCompleted.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net.Sockets;
using System.Linq;
using System.Windows;
using DebugLog;
using System.Threading;
using WeldMonitorCommonClasses.Views;
using WeldMonitorCommonClasses.Model;
using OperationsCommon.Model;
using NLog;
using WeldMonitorCommonClasses.ViewModel;

namespace Operations.Model
{
    public class OperationsExecutor
    {
        /// <summary>
        /// When true, WaitForOperations shows no message boxes, so a run needs no user interaction.
        /// </summary>
        public bool CalledFromService { get; set; } = false;
        public delegate void IOOperation();
        /// <summary>
        /// Passed to each SetIoPin operation when it is created.
        /// </summary>
        public SetIoPin.IOOperation SetSignal { get; set; }

        /// <summary>
        /// Assigned to ReadData and GetDataExtended operations during setup.
        /// </summary>
        public Samplev1 Sample { get; set; }
        /// <summary>
        /// The window and view model below are assigned to every plot operation during setup.
        /// </summary>
        public Window DisplayWindow { get; set; }
        public GraphContainerViewModel Gcvm { get; set; }
        public WeldMonitorCommonClasses.Views.DisplayBinaryResult BinaryResultDisplay { get; set; }
        public WeldMonitorCommonClasses.Views.DisplayConstant ConstantsDisplay { get; set; }
        public WeldMonitorCommonClasses.Views.DisplayExecutionTime ExecutionTimeDisplay { get; set; }
        /// <summary>
        /// Used by SendSerialMessage operations; the network stream below is used by
        /// SendSocketMessage operations.
        /// </summary>
        public SerialPort ComPort { get; set; }
        public NetworkStream OutputNetworkStream { get; set; }
        /// <summary>
        /// Handed to the SaveWaveform, LoadWaveform and WaveformProperties operations when they are
        /// created.
        /// </summary>
        public Dictionary<string, string> OperationParameters { get; set; }
        /// <summary>
        /// Per-operation property settings, keyed by operation guid.
        /// </summary>
        public Dictionary<Guid, Dictionary<string, string>> WaveformPropertyInfo { get; set; }
        public Dictionary<string, string> VariableValues { get; set; }

        /// <summary>
        /// Raised on the waiting thread once every operation started by Execute has completed.
        /// </summary>
        public event EventHandler OperationsCompleted;

        /// <summary>
        /// True when the diagram contains an operation that acquires data.
        /// </summary>
        private bool performsDataAcquisition = false;

        /// <summary>
        /// Creates a new NLog Logger object to enable the logging information to different targets
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger(); // Create an NLog logger object

        public OperationsExecutor()
        {
        }

        /// <summary>
        /// Destructor for the executor class.
        /// </summary>
        ~OperationsExecutor()
        {
        }

        /// <summary>
        /// Starts execution of the operations specified in the list of
        /// operation diagram data.
        /// </summary>
        /// <param name="operationsDiagramData">list of operation diagram data to be executed</param>
        public void Execute(List<OperationDiagramData> operationsDiagramData)
        {
            // Per-run diagnostics and the acquisition flag are reset before building, because
            // CreateExecutableOperationData sets the flag and operations add messages during the
            // run.
            DebugLog.DebugLog.Clear();
            OperationsMessages.Clear();
            performsDataAcquisition = false;

            List<ExecutableOperationData> executableOperationDataList = new List<ExecutableOperationData>();
            // All nodes are converted before any setup runs, because FunctionSetup receives the
            // complete list in order to find connected operations by guid.
            foreach (OperationDiagramData f_operationDiagramData in operationsDiagramData)
            {
                executableOperationDataList.Add(CreateExecutableOperationDataFromOperationDiagramData(f_operationDiagramData));
            }

            Invoker invoker = new Invoker();

            // Nodes whose name matched no case have no Operation, so they are neither set up nor
            // queued.
            foreach (ExecutableOperationData executableData in executableOperationDataList)
            {
                if (executableData.Operation != null)
                {
                    Type type = executableData.Operation.GetType();
                    // Switching on the runtime type name works because
                    // CreateExecutableOperationData chose the class from the node name. Resources
                    // are assigned before FunctionSetup so they are already present when setup
                    // runs.
                    switch (type.Name)
                    {
                        case "ReadData":
                            (executableData.Operation as ReadData).Sample = Sample;
                            (executableData.Operation as ReadData).FunctionSetup(executableData, executableOperationDataList);
                            break;
                        case "GetDataExtended":
                            (executableData.Operation as GetDataExtended).Sample = Sample;
                            (executableData.Operation as GetDataExtended).FunctionSetup(executableData, executableOperationDataList);
                            break;
                        case "PlotWaveform":
                            (executableData.Operation as PlotWaveform).PlotWindow = DisplayWindow;
                            (executableData.Operation as PlotWaveform).Gcvm = Gcvm;
                            if (executableData.Operation is Operation)
                            {
                                (executableData.Operation as Operation).FunctionSetup(executableData, executableOperationDataList);
                            }
                            break;
                        case "PlotBinaryWaveform":
                            (executableData.Operation as PlotBinaryWaveform).PlotWindow = DisplayWindow;
                            (executableData.Operation as PlotBinaryWaveform).Gcvm = Gcvm;
                            if (executableData.Operation is Operation)
                            {
                                (executableData.Operation as Operation).FunctionSetup(executableData, executableOperationDataList);
                            }
                            break;
                        case "PlotAnalogBinaryWaveform":
                            (executableData.Operation as PlotAnalogBinaryWaveform).PlotWindow = DisplayWindow;
                            (executableData.Operation as PlotAnalogBinaryWaveform).Gcvm = Gcvm;
                            if (executableData.Operation is Operation)
                            {
                                (executableData.Operation as Operation).FunctionSetup(executableData, executableOperationDataList);
                            }
                            break;
                        case "SendSerialMessage":
                            (executableData.Operation as SendSerialMessage).ComPort = ComPort;
                            if (executableData.Operation is Operation)
                            {
                                (executableData.Operation as Operation).FunctionSetup(executableData, executableOperationDataList);
                            }
                            break;
                        case "SendSocketMessage":
                            (executableData.Operation as SendSocketMessage).OutputNetworkStream = OutputNetworkStream;
                            if (executableData.Operation is Operation)
                            {
                                (executableData.Operation as Operation).FunctionSetup(executableData, executableOperationDataList);
                            }
                            break;
                        // Start and End nodes get no setup, but they are still queued as commands
                        // below.
                        case "Start":
                        case "End":
                            break;
                        // Every other operation only needs FunctionSetup. Operations that need
                        // injected resources received them when they were created.
                        default:
                            if (executableData.Operation is Operation)
                            {
                                (executableData.Operation as Operation).FunctionSetup(executableData, executableOperationDataList);
                            }
                            break;
                    }
                    // Commands are queued in the same order as the diagram list.
                    invoker.AddCommand(new ConcreteCommand(executableData.Operation));
                }
            }

            // This flag is reset before the commands run, so the time is displayed at the end only
            // if something sets it true during this execution.
            WeldMonitorStateStatic.WeldMonitorState.IsDisplayExecutionTimeEnabled = false;

            // Tells the invoker whether any node in this run acquires data.
            invoker.ExecuteCommand(performsDataAcquisition);
            // Waiting happens on a separate thread so Execute returns at once. As a result, all
            // completion work below runs off the UI thread.
            Thread WaitForCompleteThread = new Thread(() => WaitForOperations(executableOperationDataList));
            WaitForCompleteThread.Priority = ThreadPriority.BelowNormal;
            WaitForCompleteThread.Start();
        }

        /// <summary>
        /// Waits until all operations have completed.  when all operations
        /// have completed, gets stopwatch time and displays execution time and also
        /// if not acquiring data and not calling from service displays execution completed message
        /// </summary>
        /// <param name="executableOperationDataList">list of operation to be completed</param>
        private void WaitForOperations(List<ExecutableOperationData> executableOperationDataList)
        {
            long stopWatchMS;

            try
            {
                // Operations are waited on in list order. The total wait equals the slowest
                // operation, because Wait returns immediately for tasks that have already
                // finished.
                foreach (ExecutableOperationData executableOperationData in executableOperationDataList)
                {
                    if (executableOperationData.Operation == null)
                    {
                        continue;
                    }
                    // wait until the execution task is created
                    while ((executableOperationData.Operation as Operation).CalculationTask == null)
                    {
                        Thread.Sleep(1);
                    }
                    (executableOperationData.Operation as Operation).CalculationTask.Wait();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
 
            // Milliseconds are converted to seconds for the log; for example, 2345 ms is logged as
            // 2.345 sec.
            stopWatchMS = DebugStopWatch.ElapsedMilliseconds();
            double calcCycleTimeSec = Convert.ToDouble(stopWatchMS) / 1000.0;
            logger.Info("Operation Execution Time = " + calcCycleTimeSec.ToString("0.000") + " sec");

            if (WeldMonitorStateStatic.WeldMonitorState.IsDisplayExecutionTimeEnabled)
            {
                // The window belongs to the dispatcher thread, so the update is marshalled with
                // Invoke, which blocks this thread until the update is done.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    (WeldMonitorStateStatic.WeldMonitorState.DisplayExecutionTimeWindow.DataContext as DisplayExecutionTimeViewModel).Message = calcCycleTimeSec.ToString("0.000") + " sec";
                }));
            }
            // Skipped for acquisition runs and for service calls. Otherwise the warnings are
            // joined one per line into a single box, followed by a completion box owned by the
            // main window.
            if (!performsDataAcquisition && !this.CalledFromService)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (OperationsMessages.Messages.Count > 0)
                    {
                        string lmessage = "";
                        foreach (string s in OperationsMessages.Messages)
                        {
                            lmessage = lmessage + s + Environment.NewLine;
                        }
                        MessageBox.Show(lmessage, "Execution warnings", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    MessageBox.Show(Application.Current.MainWindow, "Execution Completed");
                }));
            }
            // Raised only after the dialogs are closed, because Invoke blocks until the modal
            // message boxes return.
            OperationsCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Unused.
        /// Displays execution completed message when all operations have completed.
        /// </summary>
        /// <param name="sender">object that sent the operations completed event</param>
        /// <param name="e">event that signifies all operations have completed</param>
        private void DoOperationsCompleted(object sender, EventArgs e)
        {
            // Shows the same dialog sequence as the end of WaitForOperations, marshalled to the UI
            // thread.
            Application.Current.Dispatcher.Invoke(new Action(() => {
                if (OperationsMessages.Messages.Count > 0)
                {
                    string lmessage = "";
                    foreach (string s in OperationsMessages.Messages)
                    {
                        lmessage = lmessage + s + Environment.NewLine;
                    }
                    MessageBox.Show(lmessage, "Execution warnings", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                MessageBox.Show(Application.Current.MainWindow, "Execution Completed");
            }));
        }

        /// <summary>
        /// Creates an executable operation data element from the
        /// information contained within an operation diagram data element.
        /// </summary>
        /// <param name="operationDiagramData">operation diagram data element to be operated on</param>
        /// <returns>executable operation data element</returns>
        private ExecutableOperationData CreateExecutableOperationDataFromOperationDiagramData(OperationDiagramData operationDiagramData)
        {
            // The guid and parameters are carried over so that setup can match inputs by guid and
            // read this node's settings.
            ExecutableOperationData executableOperationData = new ExecutableOperationData();
            executableOperationData.OperationGuid = operationDiagramData.OperationGuid;
            executableOperationData.Parameters = operationDiagramData.Parameters;

            // Most node names map one to one onto classes, but some are renamed. SubtractChannels,
            // MultiplyChannels and DivideChannels map to the waveform classes, Between to
            // BetweenCalc, 3DDataSet to ThreeDDataSet, and EnterWaveformProperties to
            // WaveformProperties.
            switch (operationDiagramData.OperationName)
            {
                case "ReadData":
                    executableOperationData.Operation = new ReadData();               
                    // Either acquisition node sets the flag for the whole run. It is cleared only
                    // in Execute, never here.
                    performsDataAcquisition = true;
                    break;
                case "GetDataExtended":
                    executableOperationData.Operation = new GetDataExtended();
                    performsDataAcquisition = true;
                    break;
                case "SelectChannel":
                    executableOperationData.Operation = new SelectChannel();
                    break;
                case "SelectWaveform":
                    executableOperationData.Operation = new SelectWaveform();
                    break;
                case "SelectWaveformByPosition":
                    executableOperationData.Operation = new SelectWaveformByPosition();
                    break;
                case "PlotWaveform":
                    executableOperationData.Operation = new PlotWaveform();
                    break;
                case "PlotBinaryWaveform":
                    executableOperationData.Operation = new PlotBinaryWaveform();
                    break;
                case "PlotAnalogBinaryWaveform":
                    executableOperationData.Operation = new PlotAnalogBinaryWaveform();
                    break;
                case "AddWaveforms":
                    executableOperationData.Operation = new AddWaveforms();
                    break;
                case "SubtractChannels":
                    executableOperationData.Operation = new SubtractWaveforms();
                    break;
                case "MultiplyChannels":
                    executableOperationData.Operation = new MultiplyWaveforms();
                    break;
                case "DivideChannels":
                    executableOperationData.Operation = new DivideWaveforms();
                    break;
                case "Constant":
                    executableOperationData.Operation = new Constant();
                    break;
                case "AddConstant":
                    executableOperationData.Operation = new AddConstant();
                    break;
                case "SubtractConstant":
                    executableOperationData.Operation = new SubtractConstant();
                    break;
                case "MultiplyConstant":
                    executableOperationData.Operation = new MultiplyConstant();
                    break;
                case "DivideByConstant":
                    executableOperationData.Operation = new DivideByConstant();
                    break;
                case "FilterWaveform":
                    executableOperationData.Operation = new FilterWaveform();
                    break;
                case "LogFunction":
                    executableOperationData.Operation = new LogFunction();
                    break;
                case "ExpFunction":
                    executableOperationData.Operation = new ExpFunction();
                    break;
                case "LogConstant":
                    executableOperationData.Operation = new LogConstant();
                    break;
                case "ExpConstant":
                    executableOperationData.Operation = new ExpConstant();
                    break;
                case "AddConstants":
                    executableOperationData.Operation = new AddConstants();
                    break;
                case "SubtractConstants":
                    executableOperationData.Operation = new SubtractConstants();
                    break;
                case "MultiplyConstants":
                    executableOperationData.Operation = new MultiplyConstants();
                    break;
                case "DivideConstants":
                    executableOperationData.Operation = new DivideConstants();
                    break;
                case "CompareConstants":
                    executableOperationData.Operation = new CompareConstants();
                    break;
                case "BetweenConstants":
                    executableOperationData.Operation = new BetweenConstants();
                    break;
                case "MaxCurve":
                    executableOperationData.Operation = new MaxCurve();
                    break;
                case "MinCurve":
                    executableOperationData.Operation = new MinCurve();
                    break;
                case "Comparator":
                    executableOperationData.Operation = new Comparator();
                    break;
                case "Between":
                    executableOperationData.Operation = new BetweenCalc();
                    break;
                case "Convolution":
                    executableOperationData.Operation = new Convolution();
                    break;
                case "Logic":
                    executableOperationData.Operation = new Logic();
                    break;
                case "VectorLogic":
                    executableOperationData.Operation = new VectorLogic();
                    break;
                case "Invert":
                    executableOperationData.Operation = new Invert();
                    break;
                case "VectorInvert":
                    executableOperationData.Operation = new VectorInvert();
                    break;
                case "3DDataSet":
                    executableOperationData.Operation = new ThreeDDataSet();
                    break;
                case "SaveWaveform":
                    executableOperationData.Operation = new SaveWaveform();
                    (executableOperationData.Operation as SaveWaveform).OperationParameters = OperationParameters;
                    break;
                case "ExportWaveform":
                    executableOperationData.Operation = new ExportWaveform();
                    break;
                case "SendSerialMessage":
                    executableOperationData.Operation = new SendSerialMessage();
                    break;
                case "SendSocketMessage":
                    executableOperationData.Operation = new SendSocketMessage();
                    break;
                case "LoadWaveform":
                    executableOperationData.Operation = new LoadWaveform();
                    (executableOperationData.Operation as LoadWaveform).OperationParameters = OperationParameters;
                    break;
                case "GenerateWaveform":
                    executableOperationData.Operation = new GenerateWaveform();
                    break;
                case "WaveformInfo":
                    executableOperationData.Operation = new WaveformInfo();
                    break;
                case "EnterWaveformProperties":
                    executableOperationData.Operation = new WaveformProperties();
                    (executableOperationData.Operation as WaveformProperties).OperationParameters = OperationParameters;
                    (executableOperationData.Operation as WaveformProperties).WaveformPropertyInfo = WaveformPropertyInfo[executableOperationData.OperationGuid];
                    break;
                case "SetWaveformProperties":
                    executableOperationData.Operation = new SetWaveformProperties();
                    break;
                case "Statistics":
                    executableOperationData.Operation = new Statistics();
                    break;
                case "Derivative":
                    executableOperationData.Operation = new Derivative();
                    break;
                case "Integration":
                    executableOperationData.Operation = new Integration();
                    break;
                case "SetIoPin":
                    executableOperationData.Operation = new SetIoPin();
                    (executableOperationData.Operation as SetIoPin).SetSignal = SetSignal;
                    break;
                case "DisplayBinaryResult":
                    executableOperationData.Operation = new DisplayBinaryResult();
                    (executableOperationData.Operation as DisplayBinaryResult).BinaryResultDisplay = BinaryResultDisplay;
                    break;
                case "DisplayConstant":
                    executableOperationData.Operation = new DisplayConstant();
                    (executableOperationData.Operation as DisplayConstant).ConstantsDisplay = ConstantsDisplay;
                    break;
                case "DisplayExecutionTime":
                    executableOperationData.Operation = new DisplayExecutionTime();
                    break;
                // Unknown names leave Operation unassigned, so Execute skips the node; its ports
                // are still copied below.
                default:
                    break;
            }

            // A port's FunctionId becomes OperationPortId, the value operations switch on in
            // SetInputs. For example, BetweenCalc treats 0 as the upper limit, 1 as the input and
            // 2 as the lower limit.
            foreach (ConnectorPort input in operationDiagramData.Inputs)
            {
                executableOperationData.Inputs.Add(new OperationPort { OperationGuid = input.OperationGuid, OperationPortId = input.FunctionId, OperationPortName = input.PortName });
            }
            foreach (ConnectorPort output in operationDiagramData.Outputs)
            {
                executableOperationData.Outputs.Add(new OperationPort { OperationGuid = output.OperationGuid, OperationPortId = output.FunctionId, OperationPortName = output.PortName });
            }

            return executableOperationData;
        }
    }
}
