/*
 * Plots the waveforms of one or more upstream providers into a shared graph display. SetInputs
 * resolves each input port to an IWaveformProvider, and LoadParameters reads the title and the
 * optional order. DoAction then runs on the UI dispatcher: it gathers every vector, builds the
 * display processor and graph container held on Graphics the first time, and graphs each vector.
 * Errors inside the dispatcher are logged and rethrown, and the outer handler turns them into a
 * user message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.ViewModel;
using WeldMonitorCommonClasses.Views;

namespace Operations.Model
{
    public class PlotBinaryWaveform : Operation
    { 
        public IWaveformProvider IDVP { get; set; }
        public List<IWaveformProvider> LIDVP { get; set; }
        public Window PlotWindow { get; set; }
        public string PlotTitle { get; set; }
        public int PlotOrder { get; set; }
        public GraphContainerViewModel Gcvm { get; set; }


        public override void DoAction()
        {
            // Declared outside the dispatcher call so the outer catch can read how many vectors
            // were gathered before the failure.
            List<DataVector> dataVectors = new List<DataVector>();

            try
            {
                // Invoke blocks until the delegate finishes, and an exception thrown inside it
                // surfaces here in the caller.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        List<DataVector> _dataVectors = new List<DataVector>();
                        // A null LIDVP throws inside the dispatcher and is logged there before
                        // the outer checks on LIDVP report it.
                        foreach (IWaveformProvider i in LIDVP)
                        {
                            // A provider that was not an IWaveformProvider was stored as null by
                            // SetInputs, so this call throws for that entry.
                            _dataVectors = i.GetWaveforms();
                            foreach (DataVector dv in _dataVectors)
                            {
                                dataVectors.Add(dv);
                            }
                        }

                        // One-time setup. When Gcvm is supplied, plts stays null, so every run
                        // calls LoadViewModel with Gcvm again. Otherwise the window built here is
                        // reused by later runs.
                        if (Graphics.plts == null)
                        {
                            if (Graphics.dcdp == null)
                            {
                                Graphics.dcdp = new DataCollectionDisplayProcessor();
                            }

                            if (Gcvm != null)
                            {
                                Graphics.dcdp.LoadViewModel(Gcvm);
                            }
                            else
                            {
                                // A null PlotWindow throws here. The outer handler reports it as a
                                // window open error when Gcvm is also null.
                                GraphContainer gc = new GraphContainer();
                                gc.Name = "MonitorGraphContainer";
                                PlotWindow.Content = gc;
                                PlotWindow.Show();
                                Graphics.plts = PlotWindow;
                                GraphContainerViewModel gcvm = new GraphContainerViewModel();
                                gc.DataContext = gcvm;
                                Graphics.dcdp.LoadViewModel(gcvm);
                            }
                        }

                        // Colors are reset before each batch, so each run assigns colors starting
                        // again from the defaults.
                        Graphics.dcdp.ResetDefaultColors();
                        foreach (DataVector dv in dataVectors)
                        {
                            string pt = PlotTitle;
                            Graphics.dcdp.GraphBinaryWaveformData(pt, dv, PlotOrder);
                        }
                        // Thrown after the loop so an empty run is logged and then reported by
                        // the outer handler.
                        if (dataVectors.Count == 0)
                        {
                            throw new Exception("No data for plot");
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                        throw;
                    }

                }));
            }
            catch (Exception e)
            {
                // The checks run in this order because the later ones read LIDVP.Count. For
                // example, with LIDVP null the first test returns before that property is touched.
                if (LIDVP == null)
                {
                    ProcessMessage(GetType().Name + ".  No waveforms provided.");
                    return;
                }
                if (PlotWindow == null && Gcvm == null)
                {
                    logger.Error("Plot window is null");
                    ProcessMessage(GetType().Name + ".  Plot window open error.");
                    return;
                }

                // Covers an empty input list as well as providers that returned no vectors,
                // including the "No data for plot" exception thrown above.
                if (LIDVP.Count == 0 || dataVectors.Count == 0)
                {
                    ProcessMessage(GetType().Name + ".  No waveforms to plot.");
                    return;
                }

                // Any other failure is logged a second time here, with the original exception,
                // before the generic message.
                logger.Error(e);
                ProcessMessage(GetType().Name + ".  Error plotting waveforms.");
            }

        }


        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            // At least one input is needed. The count itself is not otherwise limited.
            if (f2.Inputs.Count == 0)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + f2.Inputs.Count.ToString());
                return;
            }
            LIDVP = new List<IWaveformProvider>();
            foreach (OperationPort i in f2.Inputs)
            {
                // First throws when no operation has the port's guid. The as cast stores null for
                // an operation that is not a waveform provider.
                LIDVP.Add(fList.Where(x => x.OperationGuid == i.OperationGuid).First().Operation as IWaveformProvider);
            }
        }


        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            if (!parameters.ContainsKey("PlotTitle"))
            {
                ProcessMessage("Error from " + GetType().Name + ".  Parameter \"Plot Title\" not present.");
                return;
            }
            else
            {
                PlotTitle = parameters["PlotTitle"];
            }

            if (parameters.ContainsKey("PlotOrder"))
            {
                int i;
                // A value that does not parse, for example "abc", leaves i at 0, so PlotOrder
                // becomes 0.
                int.TryParse(parameters["PlotOrder"], out i);
                PlotOrder = i;
            }
        }
    }
}
