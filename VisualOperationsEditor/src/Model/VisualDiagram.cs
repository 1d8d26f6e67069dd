/*
 * Data-contract classes that serialize a diagram node. Each node records its Id, the name of its
 * view type, and one PortData entry for each port, holding the port's Id, type, data type and X/Y
 * position.
 */
using Syncfusion.UI.Xaml.Diagram;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VisualOperationsEditor.ViewModel;

namespace VisualOperationsEditor.Model
{
    [DataContract]
    public class DiagramView
    {

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string DiagramViewTypeName { get; set; }

        /// <summary>
        /// The list is initialized empty, so a node with no ports serializes an empty list rather
        /// than null.
        /// </summary>
        [DataMember]
        public List<PortData> PortDataList { get; set; } = new List<PortData>();
    }

    [DataContract]
    public class PortData
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string PortType { get; set; }
        [DataMember]
        public PortDataType DataType { get; set; }
        [DataMember]
        public double X { get; set; }
        [DataMember]
        public double Y { get; set; }
    }
}
