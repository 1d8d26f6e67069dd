/*
 * Diagram control that overrides how the active tool is chosen for a source element. Output ports
 * start a connection, connectors without a valid target are deleted, and everything else uses the
 * base choice.
 */
using Syncfusion.UI.Xaml.Diagram;
using Syncfusion.UI.Xaml.Diagram.Controls;
using Syncfusion.UI.Xaml.Diagram.Stencil;
using System;
using System.Collections.Generic;
using System.Windows;
using VisualOperationsEditor.ViewModel;

namespace VisualOperationsEditor.Views
{
    public class customdiagram : SfDiagram
    {
        protected override void SetTool(SetToolArgs args)
        {
            if (args.Source is IPort)
            {
                if ((args.Source as CustomPortViewModel).PortType == "Output")
                {
                    // Returning here keeps base.SetTool from replacing the Connect tool.
                    args.Action = ActiveTool.Connect;
                    return;
                }
                else
                {
                    base.SetTool(args);
                    return;
                }
            }
            else if (args.Source is ConnectorViewModel)
            {
                var portModel = args.Source as ConnectorViewModel;
                // A connector whose TargetPort is null or is an Output port is removed from
                // Connectors instead of getting a tool, so no connector stays ending on an output.
                if (portModel.TargetPort == null)
                {
                    (this.Connectors as ConnectorCollection).Remove(portModel);
                    return;
                }
                else if ((portModel.TargetPort as CustomPortViewModel).PortType == "Output")
                {
                    (this.Connectors as ConnectorCollection).Remove(portModel);
                    return;
                }
                else
                {
                    base.SetTool(args);
                    return;
                }
            }
            else if (args.Source is Syncfusion.UI.Xaml.Diagram.Panels.DiagramPage)
            {
                // The page background takes the same default path as the final else.
                base.SetTool(args);
                return;
            }
            else
            {
                base.SetTool(args);
            }
        }
    }
}
