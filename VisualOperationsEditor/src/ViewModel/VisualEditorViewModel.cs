using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using OperationsCommon.Model;
using Syncfusion.UI.Xaml.Diagram;
using VisualOperationsEditor.Model;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.ViewModel;

namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// The editor of the current operations (WeldMonitorStateStatic.WeldMonitorState.CurrentOperations):
    /// the palette from Symbols, the nodes and connectors of the diagram, kept in step with a
    /// VisualEditorOperationsExecutor for the preview, and Load/Save through SelectedOperations.
    /// Each node is one OperationDiagramData: block ID as operation name, SymbolGuid as operation
    /// guid, its position, its ports and the parameters of its view model.
    /// </summary>
    public class VisualEditorViewModel : INotifyPropertyChanged
    {
        private readonly VisualEditorOperationsExecutor executor = new VisualEditorOperationsExecutor();

        /// <summary>
        /// The loaded operation of each node: a block whose view holds no view model keeps its
        /// parameters and label from here when the diagram is saved.
        /// </summary>
        private readonly Dictionary<Guid, OperationDiagramData> loaded = new Dictionary<Guid, OperationDiagramData>();

        /// <summary>
        /// The loaded operations that have no palette block: saved again as they were, with their connectors.
        /// </summary>
        private readonly List<OperationDiagramData> notShown = new List<OperationDiagramData>();

        public List<SymbolNodeViewModel> SymbolList { get; } = new Symbols().SymbolList;
        public SymbolNodeViewModel SelectedSymbol { get; set; }
        public NodeCollection Nodes { get; } = new NodeCollection();
        public ConnectorCollection Connectors { get; } = new ConnectorCollection();

        private SelectedOperations CurrentOperations { get { return WeldMonitorStateStatic.WeldMonitorState.CurrentOperations; } }

        public string Title { get { return "Visual Operations Editor - " + CurrentOperations.Id; } }

        public VisualEditorViewModel()
        {
            Nodes.CollectionChanged += OnNodesChanged;
            Connectors.CollectionChanged += OnConnectorsChanged;
            AddSymbolCommand = new RelayCommand(obj => AddNode(SelectedSymbol, null), obj => SelectedSymbol != null);
            LoadCommand = new RelayCommand(LoadCommandExecute, obj => true);
            SaveCommand = new RelayCommand(obj => Save(CurrentOperations.Id), obj => !string.IsNullOrEmpty(CurrentOperations.Id));
            SaveAsCommand = new RelayCommand(SaveAsCommandExecute, obj => true);
            Show();
        }

        public ICommand AddSymbolCommand { get; internal set; }
        public ICommand LoadCommand { get; internal set; }
        public ICommand SaveCommand { get; internal set; }
        public ICommand SaveAsCommand { get; internal set; }

        /// <summary>
        /// Handles the diagram's ConnectorChanged: a connector drawn by the user was kept.
        /// </summary>
        public void ConnectorChanged(object sender, ChangeEventArgs<object, ConnectorChangedEventArgs> e)
        {
            executor.AddConnector(e);
        }

        private void OnNodesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                executor.ClearOperations();
            }
            foreach (SymbolNodeViewModel node in e.OldItems ?? new List<SymbolNodeViewModel>())
            {
                executor.RemoveOperation(node);
            }
            foreach (SymbolNodeViewModel node in e.NewItems ?? new List<SymbolNodeViewModel>())
            {
                executor.AddOperation(node);
            }
        }

        private void OnConnectorsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (ConnectorViewModel connector in e.OldItems ?? new List<ConnectorViewModel>())
            {
                executor.RemoveConnector(connector);
            }
        }

        /// <summary>
        /// Adds a node of the symbol's block with a new view (its view model comes from the view's
        /// XAML) and the symbol's ports. A saved operation gives the node its guid, position, port
        /// guids (by port name) and parameters, before the node is added and so reaches the executor.
        /// </summary>
        private void AddNode(SymbolNodeViewModel symbol, OperationDiagramData saved)
        {
            double offset = 100 + 20 * (Nodes.Count % 20);
            SymbolNodeViewModel node = new SymbolNodeViewModel
            {
                Title = symbol.Title, ID = symbol.ID, Key = symbol.Key, ContentTemplate = symbol.ContentTemplate, OutputLabel = symbol.OutputLabel,
                UnitWidth = symbol.UnitWidth, UnitHeight = symbol.UnitHeight, DiagramView = symbol.DiagramView,
                SymbolGuid = saved?.OperationGuid ?? Guid.NewGuid(), OffsetX = saved?.OffsetX ?? offset, OffsetY = saved?.OffsetY ?? offset,
                Content = Activator.CreateInstance(Type.GetType(symbol.DiagramView.DiagramViewTypeName))
            };
            PortCollection ports = new PortCollection();
            foreach (PortData portData in symbol.DiagramView.PortDataList)
            {
                OwnedConnectorPort savedPort = saved?.OwnedPorts.FirstOrDefault(p => p.PortName == portData.Id);
                ports.Add(new CustomPortViewModel { ID = savedPort != null ? savedPort.PortGuid : Guid.NewGuid(), PortName = portData.Id, PortType = portData.PortType, NodeOffsetX = portData.X, NodeOffsetY = portData.Y });
            }
            node.Ports = ports;
            if (saved != null)
            {
                loaded[node.SymbolGuid] = saved;
                SymbolViewModel(node)?.LoadParameters(saved.Parameters);
            }
            Nodes.Add(node);
        }

        private static ISymbolViewModel SymbolViewModel(SymbolNodeViewModel node)
        {
            return (node.Content as UserControl).DataContext as ISymbolViewModel;
        }

        private void Clear()
        {
            loaded.Clear();
            notShown.Clear();
            Connectors.Clear();
            Nodes.Clear();
        }

        /// <summary>
        /// Shows the current operations: a node for each operation whose name is a block ID, then
        /// the saved connectors between their ports. The other operations are kept for Save.
        /// </summary>
        private void Show()
        {
            Clear();
            foreach (OperationDiagramData operation in CurrentOperations.OperationList ?? new List<OperationDiagramData>())
            {
                SymbolNodeViewModel symbol = SymbolList.FirstOrDefault(s => (string)s.ID == operation.OperationName);
                if (symbol != null)
                {
                    AddNode(symbol, operation);
                }
                else
                {
                    notShown.Add(operation);
                }
            }
            foreach (SavedConnector saved in CurrentOperations.SavedConnectors ?? new List<SavedConnector>())
            {
                SymbolNodeViewModel source = Nodes.OfType<SymbolNodeViewModel>().FirstOrDefault(n => n.SymbolGuid == saved.Source.OperationGuid);
                SymbolNodeViewModel target = Nodes.OfType<SymbolNodeViewModel>().FirstOrDefault(n => n.SymbolGuid == saved.Target.OperationGuid);
                CustomPortViewModel sourcePort = Port(source, saved.Source.PortGuid);
                CustomPortViewModel targetPort = Port(target, saved.Target.PortGuid);
                if (sourcePort != null && targetPort != null)
                {
                    ConnectorViewModel connector = new ConnectorViewModel { SourceNode = source, SourcePort = sourcePort, TargetNode = target, TargetPort = targetPort };
                    Connectors.Add(connector);
                    executor.AddConnector(connector);
                }
            }
            OnPropertyChanged("Title");
        }

        private static CustomPortViewModel Port(SymbolNodeViewModel node, Guid portGuid)
        {
            return (node?.Ports as PortCollection)?.OfType<CustomPortViewModel>().FirstOrDefault(p => p.ID.ToString() == portGuid.ToString());
        }

        private void LoadCommandExecute(object obj)
        {
            OpenFileDialog dialog = new OpenFileDialog { Filter = "Operations (*.xml;*.analysis)|*.xml;*.analysis" };
            if (dialog.ShowDialog() == true &&
                CurrentOperations.LoadOperations(Path.Combine(Path.GetDirectoryName(dialog.FileName), Path.GetFileNameWithoutExtension(dialog.FileName)), WeldMonitorStateStatic.WeldMonitorState.CalledFromService))
            {
                // As after loading in the Load/Save Operations dialog.
                VariableRepository.FindVariables(CurrentOperations.OperationList);
                WaveformPropertyRepository.FindWaveformPropertyOperations(CurrentOperations.OperationList);
                Show();
            }
        }

        private void SaveAsCommandExecute(object obj)
        {
            SaveFileDialog dialog = new SaveFileDialog { Filter = "Operations (*.xml)|*.xml" };
            if (dialog.ShowDialog() == true)
            {
                Save(Path.Combine(Path.GetDirectoryName(dialog.FileName), Path.GetFileNameWithoutExtension(dialog.FileName)));
            }
        }

        /// <summary>
        /// Makes the diagram the current operations and saves them as operationsId.xml. Each
        /// connector becomes an input of its target (source guid, source port, index of the target
        /// port among the target's ports, source port name) and an output of its source (the same
        /// from the other end), as VisualEditorOperationsExecutor wires them. The operations that have
        /// no node are saved as loaded, and so are their connectors to the remaining operations.
        /// </summary>
        private void Save(string operationsId)
        {
            List<OperationDiagramData> operations = new List<OperationDiagramData>();
            foreach (SymbolNodeViewModel node in Nodes.OfType<SymbolNodeViewModel>())
            {
                operations.Add(new OperationDiagramData
                {
                    OperationName = (string)node.ID, OperationGuid = node.SymbolGuid, OffsetX = node.OffsetX, OffsetY = node.OffsetY,
                    OwnedPorts = (node.Ports as PortCollection).OfType<CustomPortViewModel>().Select(p => new OwnedConnectorPort { PortGuid = Guid.Parse(p.ID.ToString()), PortName = p.PortName }).ToList(),
                    Parameters = SymbolViewModel(node)?.SaveParameters() ?? (loaded.ContainsKey(node.SymbolGuid) ? loaded[node.SymbolGuid].Parameters : new Dictionary<string, string>()),
                    OperationLabel = loaded.ContainsKey(node.SymbolGuid) ? loaded[node.SymbolGuid].OperationLabel : null
                });
            }
            operations.AddRange(notShown);
            List<SavedConnector> savedConnectors = new List<SavedConnector>();
            foreach (ConnectorViewModel connector in Connectors)
            {
                ConnectorPort from = new ConnectorPort { OperationGuid = (connector.SourceNode as SymbolNodeViewModel).SymbolGuid, PortGuid = Guid.Parse(((CustomPortViewModel)connector.SourcePort).ID.ToString()) };
                ConnectorPort to = new ConnectorPort { OperationGuid = (connector.TargetNode as SymbolNodeViewModel).SymbolGuid, PortGuid = Guid.Parse(((CustomPortViewModel)connector.TargetPort).ID.ToString()) };
                savedConnectors.Add(new SavedConnector { Source = from, Target = to });
            }
            // The loaded connectors of the operations that have no node, where both ends remain.
            savedConnectors.AddRange((CurrentOperations.SavedConnectors ?? new List<SavedConnector>()).Where(c =>
                notShown.Any(o => o.OperationGuid == c.Source.OperationGuid || o.OperationGuid == c.Target.OperationGuid) &&
                operations.Any(o => o.OperationGuid == c.Source.OperationGuid) && operations.Any(o => o.OperationGuid == c.Target.OperationGuid)));
            foreach (SavedConnector saved in savedConnectors)
            {
                OperationDiagramData source = operations.First(o => o.OperationGuid == saved.Source.OperationGuid);
                OperationDiagramData target = operations.First(o => o.OperationGuid == saved.Target.OperationGuid);
                // An operation that has no node keeps the inputs and outputs it was loaded with.
                if (!notShown.Contains(target))
                {
                    target.Inputs.Add(new ConnectorPort { OperationGuid = source.OperationGuid, PortGuid = saved.Source.PortGuid, PortName = source.OwnedPorts.Find(p => p.PortGuid == saved.Source.PortGuid)?.PortName, FunctionId = target.OwnedPorts.FindIndex(p => p.PortGuid == saved.Target.PortGuid) });
                }
                if (!notShown.Contains(source))
                {
                    source.Outputs.Add(new ConnectorPort { OperationGuid = target.OperationGuid, PortGuid = saved.Target.PortGuid, PortName = target.OwnedPorts.Find(p => p.PortGuid == saved.Target.PortGuid)?.PortName, FunctionId = source.OwnedPorts.FindIndex(p => p.PortGuid == saved.Source.PortGuid) });
                }
            }
            CurrentOperations.OperationList = operations;
            CurrentOperations.SavedConnectors = savedConnectors;
            CurrentOperations.SavedGroups = CurrentOperations.SavedGroups ?? new List<SavedGroup>();
            CurrentOperations.SaveOperations(operationsId);
            // The saved diagram is now the analysis to run, as after a load.
            CurrentOperations.OperationsLoaded = true;
            VariableRepository.FindVariables(operations);
            WaveformPropertyRepository.FindWaveformPropertyOperations(operations);
            OnPropertyChanged("Title");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
