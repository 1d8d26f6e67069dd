using System.Windows;
using System.Windows.Controls;
using VisualOperationsEditor.ViewModel;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for PlotBinaryWaveform.xaml
    /// </summary>
    public partial class PlotBinaryWaveform : UserControl
    {
        public PlotBinaryWaveform()
        {
            // The XAML must set DataContext to a PlotBinaryWaveformViewModel, which calls back
            // through this delegate for the block's position.
            InitializeComponent();

            (this.DataContext as PlotBinaryWaveformViewModel).GetControlLocation = new PlotBinaryWaveformViewModel.GetPoint(GetLocation);
        }

        /// <summary>
        /// Returns the screen point just below the bottom left corner of the control, in device-independent units.
        /// </summary>
        /// <returns>Point</returns>
        public Point GetLocation()
        {
            Point startPoint = PointToScreen(new Point(0.0, 0.0));

            PresentationSource source = PresentationSource.FromVisual(this);
            Point location = source.CompositionTarget.TransformFromDevice.Transform(startPoint);

            // ActualHeight is in device-independent units, so it is added after the conversion:
            // (200,100) with a height of 40 gives (200,140).
            location.Y += ActualHeight;

            return location;
        }
    }
}
