// Stand-in for the diagram view models of Syncfusion's SfDiagram (Syncfusion.UI.Xaml.Diagram,
// Syncfusion.SfDiagram.WPF package): plain objects for nodes, their ports and the connectors
// between them, and the collections the diagram is given. A node's OffsetX/OffsetY is its centre,
// a port's NodeOffsetX/NodeOffsetY is its place on the node as a fraction of UnitWidth/UnitHeight.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace Syncfusion.UI.Xaml.Diagram
{
    public interface IPort
    {
        object ID { get; set; }
    }

    public class NodeViewModel : INotifyPropertyChanged
    {
        private double offsetX;
        private double offsetY;
        private bool isSelected;

        public object ID { get; set; }
        public string Key { get; set; }
        public object Content { get; set; }
        public DataTemplate ContentTemplate { get; set; }
        public double UnitWidth { get; set; } = 100;
        public double UnitHeight { get; set; } = 100;
        public object Ports { get; set; }

        public double OffsetX
        {
            get { return offsetX; }
            set { offsetX = value; OnPropertyChanged("OffsetX"); }
        }

        public double OffsetY
        {
            get { return offsetY; }
            set { offsetY = value; OnPropertyChanged("OffsetY"); }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public class NodePortViewModel : IPort
    {
        public object ID { get; set; }
        public double NodeOffsetX { get; set; }
        public double NodeOffsetY { get; set; }
    }

    public class ConnectorViewModel
    {
        public object SourceNode { get; set; }
        public object TargetNode { get; set; }
        public object SourcePort { get; set; }
        public object TargetPort { get; set; }
        public bool IsSelected { get; set; }
    }

    public class NodeCollection : ObservableCollection<NodeViewModel>
    {
    }

    public class ConnectorCollection : ObservableCollection<ConnectorViewModel>
    {
    }

    public class PortCollection : ObservableCollection<IPort>
    {
    }

    /// <summary>
    /// Raised by SfDiagram.ConnectorChanged with the connector as Item once its target end has been
    /// dropped on a port and the diagram kept it.
    /// </summary>
    public class ChangeEventArgs<T, TArgs> : EventArgs
    {
        public T Item { get; set; }
    }

    public class ConnectorChangedEventArgs : EventArgs
    {
    }
}
