/*
 * Shows an upstream boolean result in a WPF result window and passes that same result on to
 * downstream operations. SetInputs links port 0 to the upstream IBooleanResultProvider,
 * LoadParameters reads the label, and DoAction runs on the task started by Operation.Action.
 * DoAction moves onto the UI dispatcher to add a row and show the window. GetResult blocks until
 * this node's task has finished, so a downstream node only gets the result after the row has been
 * added.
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
    public class DisplayBinaryResult : Operation, IBooleanResultProvider
    {
        public DisplayBinaryResult()
        {

        }

        public WeldMonitorCommonClasses.Views.DisplayBinaryResult BinaryResultDisplay { get; set; }
        public IBooleanResultProvider IBRP { get; set; }
        public string BinaryResultId { get; set; }

        private DisplayBinaryResultViewModel dbrvm;

        public override void DoAction()
        {
            try
            {
                // The view model and window belong to the UI thread, so the work goes through
                // Dispatcher.Invoke, which blocks this task until the UI thread has run the
                // lambda.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    try
                    {
                        dbrvm = BinaryResultDisplay.DataContext as DisplayBinaryResultViewModel;
                        bool[] results;
                        results = IBRP.GetResult();
                        // A null upstream result adds no row, but the window is still shown below.
                        // Only element 0 of a non-null result is displayed, and an empty array
                        // throws here and is logged.
                        if (results != null)
                        {
                            dbrvm.BinaryResultsDisplayDataList.Add(
                                new BinaryResultsDisplayData
                                {
                                    Id = BinaryResultId,
                                    BinaryResult = results[0],
                                });
                        }
                        BinaryResultDisplay.Show();


                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                    }
                }));
            }
            catch (Exception e)
            {
                logger.Error(e);
                if (BinaryResultDisplay == null)
                {
                    ProcessMessage("Error from " + GetType().Name + ".  Unable to access Binary Result Display.");
                }
            }
        }

        public bool[] GetResult()
        {
            if (!HasRun)
            {
                if (CalculationTask == null)
                {
                    Action();
                }
                CalculationTask.Wait();
            }
            // Passes the upstream result through unchanged, and gives null when no input was
            // linked.
            return IBRP?.GetResult();
        }

        public override void SetInputs(ExecutableOperationData f, List<ExecutableOperationData> fList)
        {
            if (f.Inputs.Count == 0)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + f.Inputs.Count);
                return;
            }

            // FirstOrDefault yields null when no input uses port 0, so reading OperationGuid then
            // throws, and FunctionSetup catches and reports it.
            Guid fGuid = f.Inputs.FirstOrDefault(x => x.OperationPortId == 0).OperationGuid;
            IBRP = fList.Where(x => x.OperationGuid == fGuid).First().Operation as IBooleanResultProvider;
        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
                try
                {
                    // A missing key throws KeyNotFoundException, which is caught below to fall
                    // back to an empty label.
                    BinaryResultId = parameters["BinaryResultId"];
                }
                catch
                {
                    BinaryResultId = "";
                }
        }

    }
}
