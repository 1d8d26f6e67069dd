/*
 * Plots waveforms from upstream providers into one shared plot window. SetInputs sorts input
 * providers into analog (port 0) and binary (port 1) lists, and LoadParameters reads the title and
 * order. DoAction runs on the WPF dispatcher thread. It gathers every provider's vectors, sets up
 * the shared window and display processor held in the static Graphics class if none exists, and
 * then adds analog traces followed by binary traces. Failures are caught and turned into a message
 * chosen by which input was missing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.ViewModel;
using WeldMonitorCommonClasses.Views;

namespace Operations.Model
{
    /// <summary>
    /// Static state shared by every plot operation, so all of them draw through the one window and
    /// display processor created by whichever runs first.
    /// </summary>
    public static class Graphics
    {
        /// <summary>
        /// Set only when this class creates its own window. It stays null when a view model is
        /// supplied through Gcvm, so the setup branch is entered again on later runs.
        /// </summary>
        public static Window plts { get; set; }
        public static DataCollectionDisplayProcessor dcdp { get; set; }
    }

    public class PlotAnalogBinaryWaveform : Operation
    {
        public IWaveformProvider IDVP { get; set; }
        /// <summary>
        /// Both lists stay null until SetInputs receives at least two inputs, and the catch in
        /// DoAction uses that null state to report that no waveforms were provided.
        /// </summary>
        public List<IWaveformProvider> AnalogDVP { get; set; } = null;
        public List<IWaveformProvider> BinaryDVP { get; set; } = null;
        public Window PlotWindow { get; set; } = null;
        public string PlotTitle { get; set; } = null;
        public int PlotOrder { get; set; }
        public GraphContainerViewModel Gcvm { get; set; }

        public override void DoAction()
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            List<DataVector> dataVectors = new List<DataVector>();
            List<DataVector> binaryDataVectors = new List<DataVector>();

            try
            {

                // Everything runs inside Dispatcher.Invoke because it touches WPF windows and view
                // models. An exception thrown in the delegate comes back through Invoke to the
                // catch below. The provider calls here may block while upstream calculations
                // finish.
                Application.Current.Dispatcher.Invoke(delegate
                {

                    List<DataVector> dvlist = new List<DataVector>();
                    foreach (IWaveformProvider dvp in AnalogDVP)
                    {
                        dvlist = dvp.GetWaveforms();
                        foreach (DataVector dv in dvlist)
                        {
                            dataVectors.Add(dv);
                        }
                    }

                    List<DataVector> dvlist2 = new List<DataVector>();
                    foreach (IWaveformProvider dvp2 in BinaryDVP)
                    {
                        dvlist2 = dvp2.GetWaveforms();
                        foreach (DataVector dv in dvlist2)
                        {
                            binaryDataVectors.Add(dv);
                        }
                    }

                    if (Graphics.plts == null)
                    {
                        if (Graphics.dcdp == null)
                        {
                            Graphics.dcdp = new DataCollectionDisplayProcessor();
                        }
                        // With a view model supplied, the processor is bound to it and no window
                        // is created or stored.
                        if (Gcvm != null)
                        {
                            Graphics.dcdp.LoadViewModel(Gcvm);
                        }
                        else
                        {
                            // Without one, PlotWindow must already exist: it receives a new graph
                            // container, is shown, and becomes the shared window for later plots.
                            GraphContainer gc = new GraphContainer() { Name = "MonitorGraphContainer" };
                            PlotWindow.Content = gc;
                            PlotWindow.Show();
                            Graphics.plts = PlotWindow;
                            GraphContainerViewModel gcvm2 = new GraphContainerViewModel();
                            gc.DataContext = gcvm2;
                            Graphics.dcdp.LoadViewModel(gcvm2);
                        }
                    }

                    Graphics.dcdp.ResetDefaultColors();
                    foreach (DataVector dv in dataVectors)
                    {
                        string plotName = PlotTitle;
                        // Every trace goes to the plot named by PlotTitle at position PlotOrder,
                        // and the binary traces below are added to that same plot.
                        Graphics.dcdp.GraphWaveformData(plotName, dv, PlotOrder);
                    }

                    foreach (DataVector dv in binaryDataVectors)
                    {
                        string plotName = PlotTitle;
                        Graphics.dcdp.AddBinaryWaveformToPlot(plotName, dv, PlotOrder);
                    }

                    // Checked after plotting, so binary traces are already drawn when missing
                    // analog data raises this error; the catch reports it as no analog waveforms.
                    if (dataVectors.Count == 0) throw new Exception("No data for plot");

                    sw.Stop();
                    long elapsed = (long)sw.ElapsedMilliseconds;
                    sw.Reset();
                    logger.Info("PlotAnalogBinaryWaveform execution time = " + elapsed.ToString());
                });
            }
            catch (Exception e)
            {
                // Branches are tested in order and the first match picks the message. Only the
                // last, unexplained case writes the exception to the log.
                if (this.AnalogDVP == null && this.BinaryDVP == null)
                {
                    string name = this.GetType().Name + ".  No waveforms provided.";
                    ProcessMessage(name);
                }
                else if (PlotWindow == null)
                {
                    string name = this.GetType().Name + ".  Plot window open error.";
                    logger.Error("Plot window is null");
                    ProcessMessage(name);
                }
                else if (this.AnalogDVP.Count == 0 || dataVectors.Count == 0)
                {
                    string name = this.GetType().Name + ".  No analog waveforms to plot.";
                    ProcessMessage(name);
                }
                else if (this.BinaryDVP.Count == 0 || binaryDataVectors.Count == 0)
                {
                    string name = this.GetType().Name + ".  No binary waveforms to plot.";
                    ProcessMessage(name);
                }
                else
                {
                    logger.Error(e);
                    string name = this.GetType().Name + ".  Error plotting waveforms.";
                    ProcessMessage(name);
                }
            }
        }

        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            // Fewer than two inputs leaves both provider lists null. Inputs on port 0 become
            // analog providers and inputs on port 1 become binary providers, while any other port
            // is ignored. Each source is found in fList by its operation Guid.
            if (f2.Inputs.Count < 2)
            {
                this.ProcessMessage("Error from " + this.GetType().Name + ".  Unexpected number of inputs: " + f2.Inputs.Count.ToString());
            }
            else
            {
                AnalogDVP = new List<IWaveformProvider>();
                BinaryDVP = new List<IWaveformProvider>();
                for (int i = 0; i < f2.Inputs.Count; i++)
                {
                    if (f2.Inputs[i].OperationPortId == 0)
                    {
                        AnalogDVP.Add(fList.Where(x => x.OperationGuid == f2.Inputs[i].OperationGuid).First().Operation as IWaveformProvider);
                    }
                    else if (f2.Inputs[i].OperationPortId == 1)
                    {
                        BinaryDVP.Add(fList.Where(x => x.OperationGuid == f2.Inputs[i].OperationGuid).First().Operation as IWaveformProvider);
                    }
                }
            }

        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            if (!parameters.ContainsKey("PlotTitle"))
            {
                this.ProcessMessage("Error from " + this.GetType().Name + ".  Parameter \"Plot Title\" not present.");
            }
            else
            {
                this.PlotTitle = parameters["PlotTitle"];
            }
            // PlotOrder is optional: when present but unreadable it becomes 0, and when absent the
            // property keeps its current value.
            if (parameters.ContainsKey("PlotOrder"))
            {
                string so = parameters["PlotOrder"];
                int ioread = 0;
                int.TryParse(so, out ioread);
                PlotOrder = ioread;
            }
        }
    }
}
