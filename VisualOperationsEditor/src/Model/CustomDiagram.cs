/*
 * Changes how the Syncfusion diagram chooses its interaction tool, based on what the user is
 * acting on. When the source is a port whose PortType is "Output", the pointer tool is used
 * instead of the default tool. When the source is a connector, the connector is deleted if it has
 * no target port or ends on an "Output" port. All other sources use the standard SfDiagram
 * behaviour.
 */
using Syncfusion.UI.Xaml.Diagram;
using Syncfusion.UI.Xaml.Diagram.Panels;
using VisualOperationsEditor.ViewModel;

namespace VisualOperationsEditor.Model
{
    public class CustomDiagram : SfDiagram
    {
        protected override void SetTool(SetToolArgs args)
        {
            if (args.Source is IPort)
            {
                if ((args.Source as CustomPortViewModel).PortType == "Output")
                {
                    // Output ports get the plain pointer tool rather than whatever the base class
                    // would choose for a port.
                    args.Action = ActiveTool.PointerTool;
                }
                else
                {
                    base.SetTool(args);
                }
            }
            else if (args.Source is ConnectorViewModel)
            {
                ConnectorViewModel connector = args.Source as ConnectorViewModel;

                // A connector dropped without a target port is removed from the diagram's
                // Connectors collection rather than kept.
                if (connector.TargetPort == null)
                {
                    ConnectorCollection con = this.Connectors as ConnectorCollection;
                    con.Remove(connector);
                }
                else if ((connector.TargetPort as CustomPortViewModel).PortType == "Output")
                {
                    ConnectorCollection con = this.Connectors as ConnectorCollection;
                    con.Remove(connector);
                }
                else
                {
                    base.SetTool(args);
                }

            }
            else if (args.Source is DiagramPage)
            {
                base.SetTool(args);
            }
            else
            {
                base.SetTool(args);
            }
        }
        public CustomDiagram() : base()
        {

        }
    }
}
