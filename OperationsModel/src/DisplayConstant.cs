/*
 * Shows the first value from an upstream IScalarProvider in a constants window. SetInputs binds
 * the provider and its port name from the single input, and LoadParameters reads ConstantId.
 * DoAction then works on the UI dispatcher thread. It adds an entry pairing the id with that value
 * to the view model's list and shows the window. Failures are logged and reported through
 * ProcessMessage.
 */
using Operations.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using WeldMonitorCommonClasses.Views;
using WeldMonitorCommonClasses.ViewModel;
using System.Windows;

namespace Operations.Model
{
    public class DisplayConstant : Operation
    {
        internal DisplayConstantViewModel dcvm = null;
        internal string portName = "";
        public DisplayConstant() : base() { }

        public WeldMonitorCommonClasses.Views.DisplayConstant ConstantsDisplay { get; set; }
        public IScalarProvider ISP { get; set; }
        public string ConstantId { get; set; }
        public override void DoAction()
        {
            try
            {
                // The view's DataContext and Window.Show have to be used on the UI thread. Invoke
                // blocks until the lambda finishes, so DoAction returns only after the entry is
                // added.
                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    dcvm = ((ConstantsDisplay as FrameworkElement).DataContext as DisplayConstantViewModel);
                    // An empty result list adds no entry, but the window is still shown.
                    if (ISP.GetResult(portName).Count > 0)
                    {
                        dcvm.ConstantsDisplayDataList.Add(new ConstantDisplayData() { Id = ConstantId, ConstantValue = ISP.GetResult(portName)[0] });
                    }

                    (ConstantsDisplay as Window).Show();
                }));
            }
            catch(Exception ex)
            {
                logger.Error(ex);
                // If ConstantsDisplay is null, the casts yield null and the DataContext access
                // throws, so the message points at the display.
                if(ConstantsDisplay == null)
                    ProcessMessage("Error from " + GetType().Name + ".  Unable to access Constants Display.");
                else
                    ProcessMessage("Error from " + GetType().Name + ".");
            }
        }

        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            // With any count other than one, ISP and portName keep their previous values.
            if (f2.Inputs.Count != 1)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + f2.Inputs.Count);
            }
            else
            {
                // The input at port id 0 gives the Guid of the upstream operation and the name of
                // its output port to request.
                OperationPort port1 = f2.Inputs.FirstOrDefault(x => x.OperationPortId == 0);
                Guid f1Guid = port1.OperationGuid;
                // First throws if no entry in fList has that Guid. The as-cast gives null when the
                // operation is not an IScalarProvider.
                ISP = fList.Where(x => x.OperationGuid == f1Guid).First().Operation as IScalarProvider;
                portName = port1.OperationPortName;
            }
        }
        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            try
            {
                ConstantId = parameters["ConstantId"];
            }
            catch
            {
                // A missing "ConstantId" key makes the indexer throw, so the id falls back to an
                // empty string.
                ConstantId = "";
            }
        }
    }
}
