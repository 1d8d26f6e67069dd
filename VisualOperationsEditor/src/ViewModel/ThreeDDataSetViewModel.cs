using System.Windows;

namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// Diagram symbol model for the 3D data set block; its view hands in where the block sits.
    /// </summary>
    internal class ThreeDDataSetViewModel
    {
        public delegate Point GetPoint();
        public GetPoint GetControlLocation { get; set; }
    }
}
