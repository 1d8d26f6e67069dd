// Stand-in for Syncfusion's diagram control SfDiagram (Syncfusion.UI.Xaml.Diagram,
// Syncfusion.SfDiagram.WPF package): a scrollable page that shows the nodes of Nodes through their
// ContentTemplate (applied to the node itself), their ports as small circles and the connectors of
// Connectors as straight lines. Pressing asks SetTool which tool to use: PointerTool selects and
// moves a node, Connect draws a connector from the pressed port to the port it is dropped on.
// Delete removes the selected nodes and connectors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Syncfusion.UI.Xaml.Diagram.Controls;
using Syncfusion.UI.Xaml.Diagram.Panels;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Diagram")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Diagram.Stencil")]

namespace Syncfusion.UI.Xaml.Diagram
{
    /// <summary>
    /// This stub has only two tools, unlike Syncfusion's ActiveTool, which also has others such as
    /// Draw and Pan.
    /// </summary>
    public enum ActiveTool
    {
        PointerTool,
        Connect
    }

    public class SetToolArgs
    {
        public object Source { get; set; }
        public ActiveTool Action { get; set; }
    }

    public class SfDiagram : ScrollViewer
    {
        public static readonly DependencyProperty NodesProperty = DependencyProperty.Register(
            "Nodes", typeof(object), typeof(SfDiagram),
            new PropertyMetadata(null, (d, e) => ((SfDiagram)d).Watch(e.OldValue, e.NewValue)));

        public static readonly DependencyProperty ConnectorsProperty = DependencyProperty.Register(
            "Connectors", typeof(object), typeof(SfDiagram),
            new PropertyMetadata(null, (d, e) => ((SfDiagram)d).Watch(e.OldValue, e.NewValue)));

        public object Nodes
        {
            get { return GetValue(NodesProperty); }
            set { SetValue(NodesProperty, value); }
        }

        public object Connectors
        {
            get { return GetValue(ConnectorsProperty); }
            set { SetValue(ConnectorsProperty, value); }
        }

        /// <summary>
        /// Raised with the connector as Item when a connector drawn by the user has been kept.
        /// </summary>
        public event EventHandler<ChangeEventArgs<object, ConnectorChangedEventArgs>> ConnectorChanged;

        private readonly DiagramPage page = new DiagramPage { Width = 3000, Height = 2000, Background = Brushes.White };
        private readonly Dictionary<NodeViewModel, Node> nodeViews = new Dictionary<NodeViewModel, Node>();
        private readonly List<Line> connectorLines = new List<Line>();
        private Point last;
        private NodeViewModel movingNode;
        private NodeViewModel connectingNode;
        private IPort connectingPort;
        private Line rubberBand;

        public SfDiagram()
        {
            Content = page;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Focusable = true;
            page.MouseLeftButtonDown += OnPress;
            page.MouseMove += OnMove;
            page.MouseLeftButtonUp += OnRelease;
            KeyDown += OnKeyDown;
        }

        /// <summary>
        /// Decides what pressing on Source does. Here every press selects (and for a node moves).
        /// </summary>
        protected virtual void SetTool(SetToolArgs args)
        {
            args.Action = ActiveTool.PointerTool;
        }

        private IEnumerable<NodeViewModel> NodeList
        {
            get { return (Nodes as IEnumerable)?.OfType<NodeViewModel>() ?? Enumerable.Empty<NodeViewModel>(); }
        }

        private IEnumerable<ConnectorViewModel> ConnectorList
        {
            get { return (Connectors as IEnumerable)?.OfType<ConnectorViewModel>() ?? Enumerable.Empty<ConnectorViewModel>(); }
        }

        private void Watch(object oldCollection, object newCollection)
        {
            if (oldCollection is INotifyCollectionChanged oldNotify)
            {
                oldNotify.CollectionChanged -= OnCollectionChanged;
            }
            if (newCollection is INotifyCollectionChanged newNotify)
            {
                newNotify.CollectionChanged += OnCollectionChanged;
            }
            Refresh();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            List<NodeViewModel> nodes = NodeList.ToList();
            foreach (NodeViewModel gone in nodeViews.Keys.Where(n => !nodes.Contains(n)).ToList())
            {
                gone.PropertyChanged -= OnNodeChanged;
                page.Children.Remove(nodeViews[gone]);
                nodeViews.Remove(gone);
            }
            foreach (NodeViewModel node in nodes.Where(n => !nodeViews.ContainsKey(n)))
            {
                Node view = new Node(node);
                Panel.SetZIndex(view, 1);
                nodeViews.Add(node, view);
                page.Children.Add(view);
                node.PropertyChanged += OnNodeChanged;
                view.Place();
            }
            DrawConnectors();
        }

        private void OnNodeChanged(object sender, PropertyChangedEventArgs e)
        {
            nodeViews[(NodeViewModel)sender].Place();
            DrawConnectors();
        }

        private void DrawConnectors()
        {
            foreach (Line line in connectorLines)
            {
                page.Children.Remove(line);
            }
            connectorLines.Clear();
            foreach (ConnectorViewModel connector in ConnectorList)
            {
                if (!(connector.SourceNode is NodeViewModel source) || !(connector.SourcePort is NodePortViewModel sourcePort))
                {
                    continue;
                }
                Point from = Node.PortPosition(source, sourcePort);
                // A connector that ends on no port is drawn as a short stub to the right.
                Point to = (connector.TargetNode is NodeViewModel target && connector.TargetPort is NodePortViewModel targetPort)
                    ? Node.PortPosition(target, targetPort) : new Point(from.X + 30, from.Y);
                Line line = new Line { X1 = from.X, Y1 = from.Y, X2 = to.X, Y2 = to.Y, StrokeThickness = 3, Tag = connector,
                    Stroke = connector.IsSelected ? Brushes.DodgerBlue : Brushes.Black };
                connectorLines.Add(line);
                page.Children.Add(line);
            }
        }

        /// <summary>
        /// The port, connector or node under the pointer, or the page.
        /// </summary>
        private object FindSource(DependencyObject element)
        {
            while (element != null && element != page)
            {
                if (element is FrameworkElement fe && (fe.Tag is IPort || fe.Tag is ConnectorViewModel))
                {
                    return fe.Tag;
                }
                if (element is Node nodeView)
                {
                    return nodeView.NodeViewModel;
                }
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return page;
        }

        private NodeViewModel OwnerOf(IPort port)
        {
            return NodeList.FirstOrDefault(n => (n.Ports as IEnumerable)?.OfType<IPort>().Contains(port) == true);
        }

        private void Select(object selected)
        {
            foreach (ConnectorViewModel connector in ConnectorList)
            {
                connector.IsSelected = connector == selected;
            }
            foreach (NodeViewModel node in NodeList)
            {
                node.IsSelected = node == selected;
            }
            DrawConnectors();
        }

        private void OnPress(object sender, MouseButtonEventArgs e)
        {
            Focus();
            object source = FindSource(e.OriginalSource as DependencyObject);
            SetToolArgs args = new SetToolArgs { Source = source, Action = ActiveTool.PointerTool };
            SetTool(args);
            last = e.GetPosition(page);
            if (args.Action == ActiveTool.Connect && source is IPort port && OwnerOf(port) != null)
            {
                connectingPort = port;
                connectingNode = OwnerOf(port);
                rubberBand = new Line { X1 = last.X, Y1 = last.Y, X2 = last.X, Y2 = last.Y, Stroke = Brushes.Gray, StrokeThickness = 2, IsHitTestVisible = false };
                page.Children.Add(rubberBand);
            }
            else
            {
                movingNode = source as NodeViewModel ?? (source is IPort pressedPort ? OwnerOf(pressedPort) : null);
                Select(movingNode ?? (ConnectorList.Contains(source) ? source : null));
            }
            page.CaptureMouse();
            e.Handled = true;
        }

        private void OnMove(object sender, MouseEventArgs e)
        {
            Point now = e.GetPosition(page);
            if (rubberBand != null)
            {
                rubberBand.X2 = now.X;
                rubberBand.Y2 = now.Y;
            }
            else if (movingNode != null && e.LeftButton == MouseButtonState.Pressed)
            {
                movingNode.OffsetX += now.X - last.X;
                movingNode.OffsetY += now.Y - last.Y;
            }
            last = now;
        }

        private void OnRelease(object sender, MouseButtonEventArgs e)
        {
            page.ReleaseMouseCapture();
            movingNode = null;
            if (rubberBand == null)
            {
                return;
            }
            page.Children.Remove(rubberBand);
            rubberBand = null;
            ConnectorViewModel connector = new ConnectorViewModel { SourceNode = connectingNode, SourcePort = connectingPort };
            if (FindSource(page.InputHitTest(e.GetPosition(page)) as DependencyObject) is IPort target && OwnerOf(target) != connectingNode)
            {
                connector.TargetNode = OwnerOf(target);
                connector.TargetPort = target;
            }
            if (Connectors is IList connectors)
            {
                connectors.Add(connector);
                // The drawn connector is offered to SetTool like any pressed object, which may
                // remove it again.
                SetTool(new SetToolArgs { Source = connector, Action = ActiveTool.PointerTool });
                if (connectors.Contains(connector))
                {
                    ConnectorChanged?.Invoke(this, new ChangeEventArgs<object, ConnectorChangedEventArgs> { Item = connector });
                }
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete)
            {
                return;
            }
            List<NodeViewModel> nodes = NodeList.Where(n => n.IsSelected).ToList();
            if (Connectors is IList connectors)
            {
                foreach (ConnectorViewModel connector in ConnectorList.Where(c => c.IsSelected || nodes.Contains(c.SourceNode) || nodes.Contains(c.TargetNode)).ToList())
                {
                    connectors.Remove(connector);
                }
            }
            if (Nodes is IList nodeCollection)
            {
                foreach (NodeViewModel node in nodes)
                {
                    nodeCollection.Remove(node);
                }
            }
            e.Handled = true;
        }
    }
}

namespace Syncfusion.UI.Xaml.Diagram.Panels
{
    /// <summary>
    /// The drawing page inside the diagram.
    /// </summary>
    public class DiagramPage : Canvas
    {
    }
}

namespace Syncfusion.UI.Xaml.Diagram.Controls
{
    /// <summary>
    /// The view of one node: its ContentTemplate applied to the node, its ports on top, and a
    /// frame while it is selected.
    /// </summary>
    public class Node : Grid
    {
        private readonly Rectangle frame = new Rectangle { Stroke = Brushes.DodgerBlue, StrokeThickness = 2, IsHitTestVisible = false };

        public NodeViewModel NodeViewModel { get; private set; }

        public Node(NodeViewModel node)
        {
            NodeViewModel = node;
            Children.Add(new ContentPresenter { Content = node, ContentTemplate = node.ContentTemplate });
            Children.Add(frame);
            // The ports sit on a canvas, so those on the right and bottom edges are not clipped.
            Canvas ports = new Canvas();
            foreach (NodePortViewModel port in (node.Ports as IEnumerable)?.OfType<NodePortViewModel>() ?? Enumerable.Empty<NodePortViewModel>())
            {
                Ellipse ellipse = new Ellipse { Width = 10, Height = 10, Fill = Brushes.White, Stroke = Brushes.Black, Tag = port, Cursor = Cursors.Hand };
                Canvas.SetLeft(ellipse, port.NodeOffsetX * node.UnitWidth - 5);
                Canvas.SetTop(ellipse, port.NodeOffsetY * node.UnitHeight - 5);
                ports.Children.Add(ellipse);
            }
            Children.Add(ports);
        }

        public void Place()
        {
            Width = NodeViewModel.UnitWidth;
            Height = NodeViewModel.UnitHeight;
            Canvas.SetLeft(this, NodeViewModel.OffsetX - NodeViewModel.UnitWidth / 2);
            Canvas.SetTop(this, NodeViewModel.OffsetY - NodeViewModel.UnitHeight / 2);
            frame.Visibility = NodeViewModel.IsSelected ? Visibility.Visible : Visibility.Hidden;
        }

        public static Point PortPosition(NodeViewModel node, NodePortViewModel port)
        {
            return new Point(node.OffsetX - node.UnitWidth / 2 + port.NodeOffsetX * node.UnitWidth,
                             node.OffsetY - node.UnitHeight / 2 + port.NodeOffsetY * node.UnitHeight);
        }
    }
}

namespace Syncfusion.UI.Xaml.Diagram.Stencil
{
    /// <summary>
    /// The palette of symbols: a plain list the host fills with its symbol nodes.
    /// </summary>
    public class Stencil : ListBox
    {
    }
}
