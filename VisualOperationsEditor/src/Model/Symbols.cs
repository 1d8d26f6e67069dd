/*
 * Builds the fixed catalogue of diagram symbols in one constructor: each entry is a
 * SymbolNodeViewModel with a title, an ID, a grouping Key, a content template and, for some, an
 * output label or unit size, paired with a DiagramView that holds a view type name and its ports.
 * Every entry follows the same steps: create the node, append it to SymbolList, build a fresh
 * DiagramView whose Id copies the node's ID, add its PortData, then attach the view to the node.
 * The templates all come from one resource dictionary loaded at the start. Entries land in
 * SymbolList in the order written here.
 */
using System.Collections.Generic;
using VisualOperationsEditor.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Syncfusion.UI.Xaml.Diagram;
using VisualOperationsEditor.Views;

namespace VisualOperationsEditor.Model
{
	/// <summary>
	/// Holds the symbol catalogue. All of its work happens in the constructor, so each new instance
	/// loads the resource dictionary again and builds a separate list of new node and view objects.
	/// </summary>
	internal class Symbols
	{
		/// <summary>
		/// Starts as an empty list so the constructor can append at once. Because the setter is
		/// public, a caller can swap in another list after construction, and the constructor's
		/// entries are then no longer reachable through this property.
		/// </summary>
		public List<SymbolNodeViewModel> SymbolList { get; set; } = new List<SymbolNodeViewModel>();
		
		/// <summary>
		/// Builds each entry in a fixed order, grouped into regions by the Key value it assigns:
		/// Data Acquisition, Data Selection, Calculations, Output and Miscellaneous. Regions are
		/// only source markers and have no effect at runtime; the Key string set on each node is
		/// what carries the grouping.
		/// </summary>
		public Symbols()
		{
			// Loads the resource dictionary once from a pack URI into the application's own
			// assembly. Every ContentTemplate below is looked up by key in this dictionary.
			// Setting Source loads the XAML right away, so if the resource is missing or cannot be
			// parsed, the constructor throws and no list is built.
			var resources = new ResourceDictionary() { Source = new System.Uri("pack://application:,,,/VisualOperationsEditor;component/views/VisualAnalysisResources.xaml", UriKind.RelativeOrAbsolute) };

			// One local is reused for every entry. Each assignment replaces the reference, so an
			// entry must be fully configured, including its DiagramView, before the next one is
			// created.
			SymbolNodeViewModel obj;

			#region User Interface Tab

			#region Data Acquisition Container

			// Each node gets a display Title, an ID and a Key. The `as DataTemplate` cast yields
			// null instead of throwing when the looked-up entry is not a DataTemplate, so a wrong
			// template key gives a node with no template rather than an error.
			obj = new SymbolNodeViewModel() { Title = "Get Data", ID = "ReadData", Key = "Data Acquisition", 
				ContentTemplate = resources["DataTemplate3"] as DataTemplate };
			// The node is added before its DiagramView is set. This works only because
			// SymbolNodeViewModel is a reference type, so the list holds the same object that
			// receives the view on the last line of the block.
			SymbolList.Add(obj);
			// A new DiagramView is made for every entry. If one instance were reused, all entries
			// would share one port list and each block's ports would pile up on every node.
			var diagram = new DiagramView();
			// The view's Id is copied from the node's ID, so the two stay matched. Every ID in
			// this constructor is distinct, which keeps the view Ids distinct too.
			diagram.Id = obj.ID.ToString();
			// Stores the view type as its namespace-qualified name string rather than as a Type.
			// Renaming or moving the view class changes this string.
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.ReadData).FullName;
			// A port is described by an Id, a direction string, X and Y values and a DataType.
			// Throughout this constructor, every "Input" port uses X = 0.000 and every "Output"
			// port uses X = 1.000, while Y differs from port to port.
			diagram.PortDataList.Add(new PortData() { Id = "Data Set", PortType = "Output", X = 1.000, Y = 0.385 ,DataType = PortDataType.DataVectors});
			// Attaching the view completes the entry. The list already holds this node, so it
			// picks up the view through the shared reference.
			obj.DiagramView = diagram;

			// Has the same shape as the previous entry, with one DataVectors output at Y = 0.385
			// and the same template key. Only the title, ID and view type differ.
			obj = new SymbolNodeViewModel() { Title = "Get Data Extended", ID = "GetDataExtended", Key = "Data Acquisition",
				ContentTemplate = resources["DataTemplate3"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.GetDataExtended).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Data Set", PortType = "Output", X = 1.000, Y = 0.385 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			#endregion
			
			#region Data Selection Container

			// First entry with an input. It uses the DataTemplate4 key and takes one DataVectors
			// input and gives one DataVectors output.
			obj = new SymbolNodeViewModel() { Title = "Select Channel", ID = "SelectChannel", Key = "Data Selection",
				ContentTemplate = resources["DataTemplate4"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.SelectChannel).FullName;
			// The input sits at X = 0.000, Y = 0.870, and the output on the next line sits at X =
			// 1.000, Y = 0.335. Many single-in, single-out entries below reuse this 0.870/0.335
			// pair.
			diagram.PortDataList.Add(new PortData() { Id = "Sample", PortType = "Input", X = 0.000, Y = 0.870 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Channel", PortType = "Output", X = 1.000, Y = 0.335 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Source entry: it has only an output port and no inputs, like the two acquisition
			// entries above.
			obj = new SymbolNodeViewModel() { Title = "Load Waveform", ID = "LoadWaveform", Key = "Data Selection",
				ContentTemplate = resources["DataTemplate2"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.LoadWaveform).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Waveform", PortType = "Output", X = 1.000, Y = 0.335 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Same port layout as LoadWaveform, a single DataVectors output at Y = 0.335. The ID
			// and view type are what tell the two apart.
			obj = new SymbolNodeViewModel() { Title = "Generate Waveform", ID = "GenerateWaveform", Key = "Data Selection",
				ContentTemplate = resources["DataTemplate2"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.GenerateWaveform).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Waveform", PortType = "Output", X = 1.000, Y = 0.335 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Pass-through shape: one DataVectors input and one DataVectors output, using the
			// ports "Input" and "Output".
			obj = new SymbolNodeViewModel() { Title = "Select Waveform", ID = "SelectWaveform", Key = "Data Selection",
				ContentTemplate = resources["DataTemplate2"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.SelectWaveform).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.870 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.335 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Port layout is identical to SelectWaveform; only the ID, title and view type differ.
			obj = new SymbolNodeViewModel() { Title = "Select Waveform by Position", ID = "SelectWaveformByPosition", Key = "Data Selection",
				ContentTemplate = resources["DataTemplate2"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.SelectWaveformByPosition).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.870 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.335 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Although it sits in the Data Selection region, this node's Key is "Calculations",
			// and anything that groups by Key will place it with the calculation entries.
			obj = new SymbolNodeViewModel() { Title = "Filter Waveform", ID = "FilterWaveform", Key = "Calculations",
				ContentTemplate = resources["DataTemplate4"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.FilterWaveform).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.870 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.335 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			#endregion

			#region Calculations Container

			// OutputLabel is set to the same string as the output port's Id ("Sum" here). The same
			// pairing holds for every entry below that sets OutputLabel.
			obj = new SymbolNodeViewModel() { Title = "Add Waveforms", ID = "AddWaveforms", Key = "Calculations",
				ContentTemplate = resources["DataTemplate5"] as DataTemplate, OutputLabel = "Sum" };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			// CalcViewType1 is shared by the four waveform arithmetic entries, so the view type
			// name alone does not say which operation a view is. The Id and OutputLabel set here
			// are what differ.
			diagram.DiagramViewTypeName = typeof(CalcViewType1).FullName;
			// The two inputs are placed at Y = 0.647 and 0.819, 0.172 apart, and the output sits
			// at Y = 0.350. The same three Y values appear in every DataTemplate5 entry that has
			// two inputs.
			diagram.PortDataList.Add(new PortData() { Id = "Channel 1", PortType = "Input", X = 0.000, Y = 0.647 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Channel 2", PortType = "Input", X = 0.000, Y = 0.819 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Sum", PortType = "Output", X = 1.000, Y = 0.350 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// The ID ("SubtractChannels") is worded differently from the title. diagram.Id copies
			// the ID, not the title.
			obj = new SymbolNodeViewModel() { Title = "Subtract Waveforms", ID = "SubtractChannels", Key = "Calculations",
				ContentTemplate = resources["DataTemplate5"] as DataTemplate, OutputLabel = "Difference" };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(CalcViewType1).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Channel 1", PortType = "Input", X = 0.000, Y = 0.647 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Channel 2", PortType = "Input", X = 0.000, Y = 0.819 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Difference", PortType = "Output", X = 1.000, Y = 0.350 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Same layout as the other two-channel waveform entries; only the ID, title,
			// OutputLabel and output port Id change.
			obj = new SymbolNodeViewModel() { Title = "Multiply Waveforms", ID = "MultiplyChannels", Key = "Calculations",
				ContentTemplate = resources["DataTemplate5"] as DataTemplate, OutputLabel = "Product" };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(CalcViewType1).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Channel 1", PortType = "Input", X = 0.000, Y = 0.647 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Channel 2", PortType = "Input", X = 0.000, Y = 0.819 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Product", PortType = "Output", X = 1.000, Y = 0.350 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Last entry using CalcViewType1. Like the others, it has two DataVectors inputs and
			// one DataVectors output.
			obj = new SymbolNodeViewModel() { Title = "Divide Waveforms", ID = "DivideChannels", Key = "Calculations",
				ContentTemplate = resources["DataTemplate5"] as DataTemplate, OutputLabel = "Quotient" };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(CalcViewType1).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Channel 1", PortType = "Input", X = 0.000, Y = 0.647 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Channel 2", PortType = "Input", X = 0.000, Y = 0.819 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Quotient", PortType = "Output", X = 1.000, Y = 0.350 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Scalar source: it has one output and, unlike the waveform sources above, that
			// output's DataType is Scalars.
			obj = new SymbolNodeViewModel() { Title = "Constant", ID = "Constant", Key = "Calculations",
				ContentTemplate = resources["DataTemplate2"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.Constant).FullName;
			// The DataType recorded on a port is the only place in this constructor where a port's
			// kind of data is set, so changing it here changes what this node is described as
			// producing.
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.335 , DataType = PortDataType.Scalars});
			obj.DiagramView = diagram;

			// CalcViewType4 is shared by the four waveform-with-constant entries. Each takes one
			// DataVectors input and one Scalars input and gives a DataVectors output.
			obj = new SymbolNodeViewModel() { Title = "Add Constant", ID = "AddConstant", Key = "Calculations",
				ContentTemplate = resources["DataTemplate2"] as DataTemplate, OutputLabel = "Output" };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(CalcViewType4).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Waveform", PortType = "Input", X = 0.000, Y = 0.675 , DataType = PortDataType.DataVectors});
			// The constant input sits below the waveform input, at Y = 0.860 versus 0.675, and the
			// output is at Y = 0.370.
			diagram.PortDataList.Add(new PortData() { Id = "Constant", PortType = "Input", X = 0.000, Y = 0.860 , DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.370 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Same ports and view type as AddConstant; only the ID, title and view Id differ.
			obj = new SymbolNodeViewModel() { Title = "Subtract Constant", ID = "SubtractConstant", Key = "Calculations",
				ContentTemplate = resources["DataTemplate2"] as DataTemplate, OutputLabel = "Output" };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(CalcViewType4).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Waveform", PortType = "Input", X = 0.000, Y = 0.675 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Constant", PortType = "Input", X = 0.000, Y = 0.860 , DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.370 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Same shape again: a waveform input, a scalar input and a waveform output.
			obj = new SymbolNodeViewModel() { Title = "Multiply Constant", ID = "MultiplyConstant", Key = "Calculations",
				ContentTemplate = resources["DataTemplate2"] as DataTemplate, OutputLabel = "Output" };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(CalcViewType4).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Waveform", PortType = "Input", X = 0.000, Y = 0.675 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Constant", PortType = "Input", X = 0.000, Y = 0.860 , DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.370 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Last CalcViewType4 entry, using the same three ports as the three before it.
			obj = new SymbolNodeViewModel() { Title = "Divide by Constant", ID = "DivideByConstant", Key = "Calculations",
				ContentTemplate = resources["DataTemplate2"] as DataTemplate, OutputLabel = "Output" };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(CalcViewType4).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Waveform", PortType = "Input", X = 0.000, Y = 0.675 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Constant", PortType = "Input", X = 0.000, Y = 0.860 , DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.370 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// One of the few entries that set UnitHeight and UnitWidth (65 by 65). Entries that do
			// not set them keep whatever defaults SymbolNodeViewModel gives them.
			obj = new SymbolNodeViewModel() { Title = "Log", ID = "LogFunction", Key = "Calculations",
				ContentTemplate = resources["DataTemplate3"] as DataTemplate, UnitHeight = 65, UnitWidth = 65 };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			// CalcViewType2 is shared by Log, LogConstant, MaxCurve, MinCurve, Invert and
			// VectorInvert. All of them have one input at Y = 0.855 and one output at Y = 0.385,
			// and they differ only in ID and port DataType.
			diagram.DiagramViewTypeName = typeof(CalcViewType2).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.855 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.385 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Title is an empty string, and the template is looked up under a key equal to this
			// entry's ID instead of a numbered DataTemplate key.
			obj = new SymbolNodeViewModel() { Title = "", ID = "ExpFunction", Key = "Calculations",
				ContentTemplate = resources["ExpFunction"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			// Its view type is the class named after the ID, not the shared CalcViewType2 that Log
			// uses, even though the port layout is the same.
			diagram.DiagramViewTypeName = typeof(ExpFunction).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.855 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.385 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// The scalar counterpart of Log: same view type, template and 65 size, but both ports
			// carry Scalars instead of DataVectors.
			obj = new SymbolNodeViewModel() { Title = "Log C", ID = "LogConstant", Key = "Calculations",
				ContentTemplate = resources["DataTemplate3"] as DataTemplate, UnitHeight = 65, UnitWidth = 65 };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(CalcViewType2).FullName;
			// Changing only the DataType on these two ports is what separates this entry from the
			// waveform Log entry.
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.855 , DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.385 , DataType = PortDataType.Scalars});
			obj.DiagramView = diagram;

			// Like ExpFunction, it has an empty Title and a template key that matches its ID, but
			// both ports are Scalars.
			obj = new SymbolNodeViewModel() { Title = "", ID = "ExpConstant", Key = "Calculations",
				ContentTemplate = resources["ExpConstant"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(ExpConstant).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.855 , DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.385 , DataType = PortDataType.Scalars});
			obj.DiagramView = diagram;

			// CalcViewType5 serves the scalar arithmetic and comparison entries. Their ports reuse
			// the Y values 0.647, 0.819 and 0.350 of the waveform arithmetic entries, with Scalars
			// in place of DataVectors.
			obj = new SymbolNodeViewModel() { Title = "Add Constants", ID = "AddConstants", Key = "Calculations",
				ContentTemplate = resources["DataTemplate5"] as DataTemplate, OutputLabel = "Sum" };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(CalcViewType5).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Channel 1", PortType = "Input", X = 0.000, Y = 0.647 , DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Channel 2", PortType = "Input", X = 0.000, Y = 0.819 , DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Sum", PortType = "Output", X = 1.000, Y = 0.350 , DataType = PortDataType.Scalars});
			obj.DiagramView = diagram;

			// Same shape as AddConstants; the output Id and OutputLabel are both "Difference".
			obj = new SymbolNodeViewModel() { Title = "Subtract Constants", ID = "SubtractConstants", Key = "Calculations",
				ContentTemplate = resources["DataTemplate5"] as DataTemplate, OutputLabel = "Difference" };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(CalcViewType5).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Channel 1", PortType = "Input", X = 0.000, Y = 0.647 , DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Channel 2", PortType = "Input", X = 0.000, Y = 0.819 , DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Difference", PortType = "Output", X = 1.000, Y = 0.350 , DataType = PortDataType.Scalars});
			obj.DiagramView = diagram;

			// Same shape; the output Id and OutputLabel are both "Product".
			obj = new SymbolNodeViewModel() { Title = "Multiply Constants", ID = "MultiplyConstants", Key = "Calculations",
				ContentTemplate = resources["DataTemplate5"] as DataTemplate, OutputLabel = "Product" };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(CalcViewType5).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Channel 1", PortType = "Input", X = 0.000, Y = 0.647 , DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Channel 2", PortType = "Input", X = 0.000, Y = 0.819 , DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Product", PortType = "Output", X = 1.000, Y = 0.350 , DataType = PortDataType.Scalars});
			obj.DiagramView = diagram;

			// Same shape; the output Id and OutputLabel are both "Quotient".
			obj = new SymbolNodeViewModel() { Title = "Divide Constants", ID = "DivideConstants", Key = "Calculations",
				ContentTemplate = resources["DataTemplate5"] as DataTemplate, OutputLabel = "Quotient" };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(CalcViewType5).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Channel 1", PortType = "Input", X = 0.000, Y = 0.647 , DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Channel 2", PortType = "Input", X = 0.000, Y = 0.819 , DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Quotient", PortType = "Output", X = 1.000, Y = 0.350 , DataType = PortDataType.Scalars});
			obj.DiagramView = diagram;

			// Shares CalcViewType5 with the arithmetic entries, but its inputs are named "Constant
			// 1" and "Constant 2", and its output, labelled "1 >= 2", carries Booleans rather than
			// Scalars.
			obj = new SymbolNodeViewModel() { Title = "Compare Constants", ID = "CompareConstants", Key = "Calculations",
				ContentTemplate = resources["DataTemplate5"] as DataTemplate, OutputLabel = "1 >= 2" };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(CalcViewType5).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Constant 1", PortType = "Input", X = 0.000, Y = 0.647 , DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Constant 2", PortType = "Input", X = 0.000, Y = 0.819 , DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "1 >= 2", PortType = "Output", X = 1.000, Y = 0.350 , DataType = PortDataType.Booleans});
			obj.DiagramView = diagram;

			// Set to 62 by 62 rather than the 65 used for Log, and its view type is its own class
			// rather than a shared CalcViewType.
			obj = new SymbolNodeViewModel() { Title = "Between Constants", ID = "BetweenConstants", Key = "Calculations",
				ContentTemplate = resources["DataTemplate3"] as DataTemplate, UnitHeight = 62, UnitWidth = 62 };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(BetweenConstants).FullName;
			// The three scalar inputs run top to bottom as Max, value, Min at Y = 0.605, 0.745 and
			// 0.880, roughly 0.14 apart. The Boolean output sits higher, at Y = 0.260.
			diagram.PortDataList.Add(new PortData() { Id = "Max Constant", PortType = "Input", X = 0.000, Y = 0.605 , DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Constant", PortType = "Input", X = 0.000, Y = 0.745 , DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Min Constant", PortType = "Input", X = 0.000, Y = 0.880 , DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Between", PortType = "Output", X = 1.000, Y = 0.260 , DataType = PortDataType.Booleans});
			obj.DiagramView = diagram;

			// Turns one waveform input into several scalar outputs. It is the only entry here with
			// four outputs.
			obj = new SymbolNodeViewModel() { Title = "Statistics", ID = "Statistics", Key = "Calculations",
				ContentTemplate = resources["DataTemplate2"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.Statistics).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.895, DataType = PortDataType.DataVectors});
			// The outputs are spaced evenly 0.105 apart: Count 0.185, Sum 0.290, Average 0.395 and
			// Std. Dev. 0.500. A fifth output would follow the same step at 0.605.
			diagram.PortDataList.Add(new PortData() { Id = "Count", PortType = "Output", X = 1.000, Y = 0.185, DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Sum", PortType = "Output", X = 1.000, Y = 0.290, DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Average", PortType = "Output", X = 1.000, Y = 0.395, DataType = PortDataType.Scalars});
			diagram.PortDataList.Add(new PortData() { Id = "Std. Dev.", PortType = "Output", X = 1.000, Y = 0.500, DataType = PortDataType.Scalars});
			obj.DiagramView = diagram;

			// Its title is "dx/dt", and its template key is not numbered. It passes a waveform
			// through, using the 0.870/0.335 port pair.
			obj = new SymbolNodeViewModel() { Title = "dx/dt", ID = "Derivative", Key = "Calculations",
				ContentTemplate = resources["DerivativeFunction"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(Derivative).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.870 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.335 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Waveform in, single value out: the output port's DataType is Scalars, unlike
			// Derivative just above.
			obj = new SymbolNodeViewModel() { Title = "Integration", ID = "Integration", Key = "Calculations",
				ContentTemplate = resources["IntegrationFunction"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(Integration).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.870 , DataType = PortDataType.DataVectors});
			// Only this Scalars DataType separates Integration's port list from Derivative's.
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.335 , DataType = PortDataType.Scalars});
			obj.DiagramView = diagram;

			// Uses CalcViewType2 without UnitHeight or UnitWidth, unlike the Log entries that
			// share that view type.
			obj = new SymbolNodeViewModel() { Title = "Max Curve", ID = "MaxCurve", Key = "Calculations",
				ContentTemplate = resources["DataTemplate3"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(CalcViewType2).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.855 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.385 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Identical to MaxCurve except for the ID and title.
			obj = new SymbolNodeViewModel() { Title = "Min Curve", ID = "MinCurve", Key = "Calculations",
				ContentTemplate = resources["DataTemplate3"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(CalcViewType2).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.855 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.385 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Takes two waveforms and gives two outputs of different kinds: a Boolean at Y = 0.300
			// and a waveform at Y = 0.450. No OutputLabel is set, even though the first output's
			// Id matches the CompareConstants label.
			obj = new SymbolNodeViewModel() { Title = "Compare", ID = "Comparator", Key = "Calculations",
				ContentTemplate = resources["DataTemplate3"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.Comparator).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Channel 1", PortType = "Input", X = 0.000, Y = 0.705 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Channel 2", PortType = "Input", X = 0.000, Y = 0.865 , DataType = PortDataType.DataVectors});
			// The Boolean output keeps the same "1 >= 2" Id as CompareConstants, so port Ids
			// repeat across entries and are only distinct within one entry's list.
			diagram.PortDataList.Add(new PortData() { Id = "1 >= 2", PortType = "Output", X = 1.000, Y = 0.300 , DataType = PortDataType.Booleans});
			diagram.PortDataList.Add(new PortData() { Id = "Result Waveform", PortType = "Output", X = 1.000, Y = 0.450 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// The waveform counterpart of BetweenConstants. It has the same three input Y values
			// (0.605, 0.745, 0.880), DataVectors inputs, and, besides the Boolean at Y = 0.260, a
			// second waveform output at Y = 0.395.
			obj = new SymbolNodeViewModel() { Title = "Between", ID = "Between", Key = "Calculations",
				ContentTemplate = resources["DataTemplate3"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.Between).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Max Values", PortType = "Input", X = 0.000, Y = 0.605 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Waveform", PortType = "Input", X = 0.000, Y = 0.745 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Min Values", PortType = "Input", X = 0.000, Y = 0.880 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Between", PortType = "Output", X = 1.000, Y = 0.260 , DataType = PortDataType.Booleans});
			diagram.PortDataList.Add(new PortData() { Id = "Result Waveform", PortType = "Output", X = 1.000, Y = 0.395 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// The only entry that uses the DataTemplate1 key. Its input is at Y = 0.900 and its
			// output at Y = 0.245.
			obj = new SymbolNodeViewModel() { Title = "Convolution", ID = "Convolution", Key = "Calculations",
				ContentTemplate = resources["DataTemplate1"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.Convolution).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.900 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.245 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Both inputs and the output carry Booleans. The inputs sit at Y = 0.725 and 0.850.
			obj = new SymbolNodeViewModel() { Title = "Logic", ID = "Logic", Key = "Calculations",
				ContentTemplate = resources["DataTemplate3"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.Logic).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input 1", PortType = "Input", X = 0.000, Y = 0.725 , DataType = PortDataType.Booleans});
			diagram.PortDataList.Add(new PortData() { Id = "Input 2", PortType = "Input", X = 0.000, Y = 0.850 , DataType = PortDataType.Booleans});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.275 , DataType = PortDataType.Booleans});
			obj.DiagramView = diagram;

			// Uses the same view type and port positions as Log, with Booleans on both ports.
			obj = new SymbolNodeViewModel() { Title = "Invert", ID = "Invert", Key = "Calculations",
				ContentTemplate = resources["DataTemplate3"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(CalcViewType2).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.855 , DataType = PortDataType.Booleans});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.385 , DataType = PortDataType.Booleans});
			obj.DiagramView = diagram;

			// Same port positions as Logic, but all three ports carry DataVectors instead of
			// Booleans.
			obj = new SymbolNodeViewModel() { Title = "Vector Logic", ID = "VectorLogic", Key = "Calculations",
				ContentTemplate = resources["DataTemplate3"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.VectorLogic).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input 1", PortType = "Input", X = 0.000, Y = 0.725 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Input 2", PortType = "Input", X = 0.000, Y = 0.850 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.275 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Differs from Invert only in its ID, title and the DataVectors type on its ports.
			obj = new SymbolNodeViewModel() { Title = "Vector Invert", ID = "VectorInvert", Key = "Calculations",
				ContentTemplate = resources["DataTemplate3"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(CalcViewType2).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.855 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.385 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;
			#endregion

			#region Output Container

			// Sink entry: one waveform input and no outputs, so nothing on a diagram can take data
			// from it.
			obj = new SymbolNodeViewModel() { Title = "Plot Waveform", ID = "PlotWaveform", Key = "Output",
				ContentTemplate = resources["DataTemplate2"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.PlotWaveform).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Waveform", PortType = "Input", X = 0.000, Y = 0.870 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Same single-input shape as PlotWaveform. The port is still typed DataVectors, even
			// though the title speaks of binary data.
			obj = new SymbolNodeViewModel() { Title = "Plot Binary Waveform", ID = "PlotBinaryWaveform", Key = "Output",
				ContentTemplate = resources["DataTemplate2"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.PlotBinaryWaveform).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Waveform", PortType = "Input", X = 0.000, Y = 0.870 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Takes two waveform inputs, at Y = 0.755 and 0.880, and has no outputs.
			obj = new SymbolNodeViewModel() { Title = "Plot Analog/Binary Waveform", ID = "PlotAnalogBinaryWaveform", Key = "Output",
				ContentTemplate = resources["DataTemplate2"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.PlotAnalogBinaryWaveform).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Analog Waveform", PortType = "Input", X = 0.000, Y = 0.755 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Binary Waveform", PortType = "Input", X = 0.000, Y = 0.880 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Sink with one DataVectors input named "Input" instead of "Waveform".
			obj = new SymbolNodeViewModel() { Title = "Save Waveform", ID = "SaveWaveform", Key = "Output",
				ContentTemplate = resources["DataTemplate2"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.SaveWaveform).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.870 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Same shape as SaveWaveform; only the ID, title and view type differ.
			obj = new SymbolNodeViewModel() { Title = "Export Waveform", ID = "ExportWaveform", Key = "Output",
				ContentTemplate = resources["DataTemplate2"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.ExportWaveform).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.870 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// Boolean-only sink: its single input is typed Booleans, and it has no outputs.
			obj = new SymbolNodeViewModel() { Title = "Set I/O Pin", ID = "SetIoPin", Key = "Output",
				ContentTemplate = resources["DataTemplate3"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.SetIoPin).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.870 , DataType = PortDataType.Booleans});
			obj.DiagramView = diagram;

			// Although grouped under Output, it has an output port: it passes Booleans through,
			// from an input at Y = 0.850 to an output at Y = 0.320.
			obj = new SymbolNodeViewModel() { Title = "Display Binary Result", ID = "DisplayBinaryResult", Key = "Output",
				ContentTemplate = resources["DataTemplate3"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.DisplayBinaryResult).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.850 , DataType = PortDataType.Booleans});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.320 , DataType = PortDataType.Booleans});
			obj.DiagramView = diagram;

			// Scalar sink: one Scalars input and no outputs.
			obj = new SymbolNodeViewModel() { Title = "Display Constant", ID = "DisplayConstant", Key = "Output",
				ContentTemplate = resources["DataTemplate3"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.DisplayConstant).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.850 , DataType = PortDataType.Scalars});
			obj.DiagramView = diagram;

			// Takes a waveform input at Y = 0.760 and a separate Boolean "Trigger" input at Y =
			// 0.900, with no outputs.
			obj = new SymbolNodeViewModel() { Title = "Send Serial Message", ID = "SendSerialMessage", Key = "Output",
				ContentTemplate = resources["DataTemplate3"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.SendSerialMessage).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.760 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Trigger", PortType = "Input", X = 0.000, Y = 0.900 , DataType = PortDataType.Booleans});
			obj.DiagramView = diagram;

			// Same two inputs and positions as SendSerialMessage; only the ID, title and view type
			// differ.
			obj = new SymbolNodeViewModel() { Title = "Send Socket Message", ID = "SendSocketMessage", Key = "Output",
				ContentTemplate = resources["DataTemplate3"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.SendSocketMessage).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.760 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Trigger", PortType = "Input", X = 0.000, Y = 0.900 , DataType = PortDataType.Booleans});
			obj.DiagramView = diagram;

			#endregion

			#region Miscellaneous Container

			// Passes a waveform through, using the same 0.870/0.335 port pair as the Data
			// Selection entries.
			obj = new SymbolNodeViewModel() { Title = "Waveform Info", ID = "WaveformInfo", Key = "Miscellaneous",
				ContentTemplate = resources["DataTemplate2"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(VisualOperationsEditor.Views.WaveformInfo).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Input", PortType = "Input", X = 0.000, Y = 0.870 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Output", PortType = "Output", X = 1.000, Y = 0.335 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// The ID ("EnterWaveformProperties") is worded differently from the title. Its single
			// output uses the WaveformProperties DataType, which appears only on this entry and
			// the next.
			obj = new SymbolNodeViewModel() { Title = "Waveform Properties", ID = "EnterWaveformProperties", Key = "Miscellaneous",
				ContentTemplate = resources["DataTemplate5"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(WaveformProperties).FullName;
			// The only output port typed WaveformProperties. The next entry has the only matching
			// input.
			diagram.PortDataList.Add(new PortData() { Id = "Waveform Properties", PortType = "Output", X = 1.000, Y = 0.335 , DataType = PortDataType.WaveformProperties});
			obj.DiagramView = diagram;

			// Combines a WaveformProperties input at Y = 0.647 with a waveform input at Y = 0.819
			// and gives a waveform at Y = 0.350, the same positions as the two-input arithmetic
			// entries.
			obj = new SymbolNodeViewModel() { Title = "Set Waveform Properties", ID = "SetWaveformProperties", Key = "Miscellaneous",
				ContentTemplate = resources["DataTemplate5"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(SetWaveformProperties).FullName;
			diagram.PortDataList.Add(new PortData() { Id = "Waveform Properties", PortType = "Input", X = 0.000, Y = 0.647 , DataType = PortDataType.WaveformProperties});
			diagram.PortDataList.Add(new PortData() { Id = "Input Waveform", PortType = "Input", X = 0.000, Y = 0.819 , DataType = PortDataType.DataVectors});
			diagram.PortDataList.Add(new PortData() { Id = "Output Waveform", PortType = "Output", X = 1.000, Y = 0.350 , DataType = PortDataType.DataVectors});
			obj.DiagramView = diagram;

			// No ports are added, so the DiagramView's PortDataList stays as DiagramView leaves it
			// after construction.
			obj = new SymbolNodeViewModel() { Title = "Set Variable", ID = "SetVariable", Key = "Miscellaneous",
				ContentTemplate = resources["DataTemplate5"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(SetVariable).FullName;
			obj.DiagramView = diagram;

			// Like SetVariable, it gets a DiagramView with an Id and a view type name but no
			// ports.
			obj = new SymbolNodeViewModel() { Title = "Display Execution Time", ID = "DisplayExecutionTime", Key = "Miscellaneous",
				ContentTemplate = resources["DataTemplate5"] as DataTemplate };
			SymbolList.Add(obj);
			diagram = new DiagramView();
			diagram.Id = obj.ID.ToString();
			diagram.DiagramViewTypeName = typeof(DisplayExecutionTime).FullName;
			obj.DiagramView = diagram;

			#endregion

			#endregion

		}

	}
}
