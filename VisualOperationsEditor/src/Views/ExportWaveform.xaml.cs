using System.Windows;
using System.Windows.Controls;
using VisualOperationsEditor.ViewModel;

namespace VisualOperationsEditor.Views
{
    public partial class ExportWaveform : UserControl
    {
        /// <summary>
        /// ExportWaveformViewModel must be the DataContext set by the XAML; it calls back through
        /// this delegate to get the block's position.
        /// </summary>
        public ExportWaveform()
        {
            InitializeComponent();

            (this.DataContext as ExportWaveformViewModel).GetControlLocation = new ExportWaveformViewModel.GetPoint(GetLocation);
        }

        /// <summary>
        /// Returns the screen point just below the bottom left corner of the control, in device-independent units.
        /// </summary>
        /// <returns>Point</returns>
        public Point GetLocation()
        {
            Point startPoint = this.PointToScreen(new System.Windows.Point(0.0, 0.0));

            var source = PresentationSource.FromVisual(this);
            // This converts pixels to device-independent units so they match ActualHeight. At 150%
            // scaling, (300,150) becomes (200,100).
            Point location = source.CompositionTarget.TransformFromDevice.Transform(startPoint);

            location.Y += this.ActualHeight;

            return location;
        }
    }
}
