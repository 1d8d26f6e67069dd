/*
 * Plots the waveforms of every connected provider in a shared graph display. DoAction first
 * gathers the vectors on the calling thread. On the UI thread it then sets up the static Graphics
 * display processor, either on a supplied view model or in a new graph container shown in
 * PlotWindow, and draws each vector with the same title and order. Errors from either phase end in
 * the outer catch, which turns them into one user message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldMonitorCommonClasses.Model;
using System.Windows;
using WeldMonitorCommonClasses.Views;
using WeldMonitorCommonClasses.ViewModel;

namespace Operations.Model
{
    class PlotWaveform : Operation
    {
        public IWaveformProvider IDVP { get; set; }
        /// <summary>
        /// One provider per input port, in port order; filled by SetInputs.
        /// </summary>
        public List<IWaveformProvider> LIDVP { get; set; }

        public Window PlotWindow { get; set; }
        public string PlotTitle { get; set; }

        public GraphContainerViewModel Gcvm { get; set; }

        /// <summary>
        /// Passed to the display processor with each vector; stays 1 unless a PlotOrder parameter
        /// is given.
        /// </summary>
        public int PlotOrder { get; set; } = 1;

        public override void DoAction()
        {
            List<DataVector> dataVectors = new List<DataVector>();
            try
            {
                List<DataVector> lvdv = new List<DataVector>();
                // Calling GetWaveforms runs each upstream step that has not run yet, so this loop
                // can block.
                foreach (var item in LIDVP)
                {
                    lvdv = item.GetWaveforms();
                    foreach (var item2 in lvdv)
                    {
                        dataVectors.Add(item2);
                    }
                }

                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    try
                    {
                        // Graphics.plts records that a plot window already exists, so later runs
                        // skip this setup and only draw.
                        if (Graphics.plts == null)
                        {
                            if (Graphics.dcdp == null)
                            {
                                Graphics.dcdp = new DataCollectionDisplayProcessor();
                            }
                            // A supplied view model takes precedence, and PlotWindow is then not
                            // used.
                            if (Gcvm != null)
                            {
                                Graphics.dcdp.LoadViewModel(Gcvm);
                            }
                            else
                            {
                                GraphContainer GraphContainerPlots = new GraphContainer();
                                GraphContainerPlots.Name = "MonitorGraphContainer";
                                PlotWindow.Content = GraphContainerPlots;
                                PlotWindow.Show();
                                // Stored so that the next run skips this setup and draws into the
                                // same window.
                                Graphics.plts = PlotWindow;
                                GraphContainerViewModel gcvm = new GraphContainerViewModel();
                                GraphContainerPlots.DataContext = gcvm;
                                Graphics.dcdp.LoadViewModel(gcvm);
                            }
                        }
                        Graphics.dcdp.ResetDefaultColors();
                        foreach (var item in dataVectors)
                        {
                            string title = PlotTitle;
                            Graphics.dcdp.GraphWaveformData(title, item, PlotOrder);
                        }

                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                        // Rethrowing lets Dispatcher.Invoke pass the error back to the calling
                        // thread and into the outer catch.
                        throw;
                    }
                }));
                // This check comes after drawing, so an empty set still goes through the UI step;
                // the throw sends it to the outer catch for the no-waveforms message.
                if (dataVectors.Count == 0)
                {
                    logger.Error("No data for plot");
                    throw new Exception("No data for plot");
                }
            }
            catch (Exception e)
            {
                // The message is chosen by checking causes in this order, so a missing provider
                // list outranks a missing window, and a missing window outranks an empty set.
                if (LIDVP == null)
                {
                    ProcessMessage(GetType().Name + ".  No waveforms provided.");
                }
                else if (PlotWindow == null && Gcvm == null)
                {
                    logger.Error("Plot window is null");
                    ProcessMessage(GetType().Name + ".  Plot window open error.");
                }
                else if (LIDVP.Count == 0 || dataVectors.Count == 0)
                {
                    ProcessMessage(GetType().Name + ".  No waveforms to plot.");
                }
                else
                {
                    logger.Error(e);
                    ProcessMessage(GetType().Name + ".  Error plotting waveforms.");
                }
            }
        }

        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            // Any number of inputs above zero is accepted; First throws if a port names an
            // operation that is not in fList.
            if (f2.Inputs.Count == 0)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + f2.Inputs.Count);
                return;
            }
            LIDVP = new List<IWaveformProvider>();
            foreach (OperationPort op in f2.Inputs)
            {
                LIDVP.Add(fList.Where(x => x.OperationGuid == op.OperationGuid)
                    .First().Operation as IWaveformProvider);
            }
        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            if (parameters.ContainsKey("PlotTitle") == false)
            {
                // A missing title only reports a message, and PlotTitle keeps its previous value.
                ProcessMessage("Error from " + GetType().Name + ".  Parameter \"Plot Title\" not present.");
            }
            else
            {
                PlotTitle = parameters["PlotTitle"];
            }

            if (parameters.ContainsKey("PlotOrder"))
            {
                int po;
                // A value that does not parse sets PlotOrder to 0, not the default of 1.
                int.TryParse(parameters["PlotOrder"], out po);
                PlotOrder = po;
            }

            return;
        }
    }
}
