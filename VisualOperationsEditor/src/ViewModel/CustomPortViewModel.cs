using Syncfusion.UI.Xaml.Diagram;

namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// Diagram port of a symbol node. ID holds the port guid, PortName the port's Id from the
    /// symbol's PortDataList and PortType "Input" or "Output".
    /// </summary>
    public class CustomPortViewModel : NodePortViewModel
    {
        public string PortName { get; set; }
        public string PortType { get; set; }
    }
}
