/*
 * Builds and keeps a list of executable operation records from diagram symbol nodes, plus the list
 * of connectors drawn between them. AddOperation turns a node into a record holding its operation
 * object, its owned ports and its saved parameters, replaces any record with the same GUID, and
 * then lets the operation set itself up against the whole list. Each accepted connector addition
 * or removal clears every record's Inputs and Outputs and replays all connectors in list order.
 * Records for both ends of a connector should exist before that connector is processed, since
 * their ports are looked up by GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Operations.Model;
using OperationsCommon.Model;
using VisualOperationsEditor.ViewModel;
using Syncfusion.UI.Xaml.Diagram;
namespace VisualOperationsEditor.Model
{
    class VisualEditorOperationsExecutor
    {
        List<ExecutableOperationData> Operations { get; set; } = new List<ExecutableOperationData>();

        /// <summary>
        /// Both lists are replaced without calling ApplyConnectors, so nothing is rebuilt here.
        /// </summary>
        public void ClearOperations()
        {
            Operations = new List<ExecutableOperationData>();
            Connectors = new List<ConnectorViewModel>();
        }

        public void AddOperation(SymbolNodeViewModel snvm)
        {
            var exop = CreateExecutableOperationDataFromSymbolNodeViewModel(snvm);

            // When no record has this GUID, FirstOrDefault yields null and IndexOf gives -1, so
            // the record is appended; otherwise it replaces the old one at the same position.
            int index = -1;
            try
            {
                index = Operations.IndexOf(Operations.FirstOrDefault(x => x.OperationGuid == exop.OperationGuid));
            }
            catch { }
            if (index != -1)
            {
                Operations[index] = exop;
            }
            else
            {
                Operations.Add(exop);
            }

            if (exop.Operation != null)
            {
                (exop.Operation as Operation).FunctionSetupForVisualEditor(exop, Operations);
            }

        }

        private ExecutableOperationData CreateExecutableOperationDataFromSymbolNodeViewModel(SymbolNodeViewModel snvm)
        {
            var exCd = new ExecutableOperationData();
            exCd.OperationGuid = snvm.SymbolGuid;
            // An ID that matches no case leaves Operation null, and the setup calls in
            // AddOperation and ApplyConnectors then skip this record.
            switch (snvm.ID)
            {
                case "ReadData":
                    exCd.Operation = ((snvm.Content as System.Windows.Controls.UserControl).DataContext as ReadDataViewModel).readDataVisualEditor;
                    break;
                case "GetDataExtended":
                    exCd.Operation = ((snvm.Content as System.Windows.Controls.UserControl).DataContext as GetDataExtendedViewModel).readDataVisualEditor;
                    break;
                case "LoadWaveform":
                    exCd.Operation = ((snvm.Content as System.Windows.Controls.UserControl).DataContext as LoadWaveformViewModel).loadWaveformVisualEditor;
                    break;
                case "SelectChannel":
                    exCd.Operation = ((snvm.Content as System.Windows.Controls.UserControl).DataContext as SelectChannelViewModel).selectChannelVisualEditor;
                    break;
                case "SelectWaveform":
                    exCd.Operation = ((snvm.Content as System.Windows.Controls.UserControl).DataContext as SelectWaveformViewModel).selectWaveformVisualEditor;
                    break;
                case "FilterWaveform":
                    exCd.Operation = ((snvm.Content as System.Windows.Controls.UserControl).DataContext as FilterWaveformViewModel).filterWaveformVisualEditor;
                    break;
            }
            if (snvm.Ports != null)
            {
                // OwnedPorts keeps the port collection's order, and ProcessConnector uses
                // positions in this list as port ids.
                foreach (CustomPortViewModel cpvm in snvm.Ports as PortCollection)
                {
                    // The port ID is turned into a string and parsed as a GUID, the same way
                    // ProcessConnector reads connector ports, so the two can be matched.
                    var ocp = new OwnedConnectorPort() { PortGuid = Guid.Parse(cpvm.ID.ToString()), PortName = cpvm.PortName };
                    exCd.OwnedPorts.Add(ocp);
                }
            }

            // Parameters are captured only when the node's data context implements
            // ISymbolViewModel.
            if ((snvm.Content as System.Windows.Controls.UserControl).DataContext is ISymbolViewModel)
            {
                exCd.Parameters = ((snvm.Content as System.Windows.Controls.UserControl).DataContext as ISymbolViewModel).SaveParameters();
            }

            return exCd;
        }

        public void RemoveOperation(SymbolNodeViewModel snvm)
        {
            // Only the record is removed; connectors that reference this node stay in Connectors.
            var exop = Operations.FirstOrDefault(x => x.OperationGuid == snvm.SymbolGuid);
            Operations.Remove(exop);

        }


        /// <summary>
        /// List order is the order in which ApplyConnectors replays connections.
        /// </summary>
        List<ConnectorViewModel> Connectors { get; set; } = new List<ConnectorViewModel>();
        public void AddConnector(ChangeEventArgs<object, ConnectorChangedEventArgs> cea)
        {
            ConnectorViewModel cvm = cea.Item as ConnectorViewModel;
            AddConnector(cvm);
        }
        /// <summary>
        /// A connector that is already present is moved to the end, so it is replayed last.
        /// </summary>
        public void AddConnector(ConnectorViewModel cvm)
        {

            if (Connectors.Contains(cvm))
            {
                Connectors.Remove(cvm);
            }
            Connectors.Add(cvm);
            ApplyConnectors();

        }
        public void RemoveConnector(ConnectorViewModel cvm)
        {
            // An unknown connector is ignored, and no rebuild is done.
            if (!Connectors.Contains(cvm))
                return;
            Connectors.Remove(cvm);

            ApplyConnectors();

        }

        /// <summary>
        /// Inputs and Outputs are derived only from Connectors, so rebuilding them from empty keeps
        /// them in step after a removal.
        /// </summary>
        private void ApplyConnectors()
        {
            //first clear all the connections
            foreach (var op in Operations)
            {
                op.Inputs = new List<OperationPort>();
                op.Outputs = new List<OperationPort>();
                if(op.Operation!=null)
                {
                    (op.Operation as Operation).SetInputsForVisualEditor(op, Operations);
                }
            }

            //then iteratively add the cconections
            foreach (var cvm in Connectors)
            {
                ProcessConnector(cvm);
            }
        }
        public void ProcessConnector(ConnectorViewModel cvm)
        {



            // Connectors that do not join two symbol nodes add no links.
            if (!(cvm.SourceNode is SymbolNodeViewModel && cvm.TargetNode is SymbolNodeViewModel))
                return;


            Guid SourceOperationGuid = (cvm.SourceNode as SymbolNodeViewModel).SymbolGuid;
            Guid sourceOperationPortGuid = Guid.Parse(((cvm.SourcePort as Syncfusion.UI.Xaml.Diagram.NodePortViewModel).ID).ToString());
            ConnectorPort sourceOperationAndPort = new ConnectorPort() { OperationGuid = SourceOperationGuid, PortGuid = sourceOperationPortGuid };


            Guid TargetOperationGuid = (cvm.TargetNode as SymbolNodeViewModel).SymbolGuid;
            Guid targetOperationPortGuid = Guid.Parse(((cvm.TargetPort as Syncfusion.UI.Xaml.Diagram.NodePortViewModel).ID).ToString());
            ConnectorPort targetOperationAndPort = new ConnectorPort() { OperationGuid = TargetOperationGuid, PortGuid = targetOperationPortGuid };



            var sourcepos = Operations.FirstOrDefault(x => x.OperationGuid == SourceOperationGuid);
            var targetpos = Operations.FirstOrDefault(x => x.OperationGuid == TargetOperationGuid);


            // Example: if the source owns ports [A, B] and the connector leaves from B, the index
            // is 1, and the source's Outputs gets an entry with the target's GUID and port id 1.
            var targetPortId = sourcepos.OwnedPorts.IndexOf(sourcepos.OwnedPorts.First(x => x.PortGuid == sourceOperationAndPort.PortGuid));
            sourcepos.Outputs.Add(new OperationPort() { OperationGuid = TargetOperationGuid, OperationPortId = targetPortId });

            // The target's Inputs entry pairs the source's GUID with the index of the target's own
            // port.
            var sourcePortId = targetpos.OwnedPorts.IndexOf(targetpos.OwnedPorts.First(x => x.PortGuid == targetOperationAndPort.PortGuid));
            targetpos.Inputs.Add(new OperationPort() { OperationGuid = SourceOperationGuid, OperationPortId = sourcePortId });
            // Only the target's operation is set up again after the new input is linked.
            if (targetpos.Operation != null)
            {
                (targetpos.Operation as Operation).VisualEditorFunctionSetup(targetpos, Operations);
            }
        }


    }
}
