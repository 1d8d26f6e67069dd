using System.Windows;
using System.Windows.Controls;
using VisualOperationsEditor.ViewModel;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for PlotWaveform.xaml
    /// </summary>
    public partial class PlotWaveform : UserControl
    {
        public PlotWaveform()
        {
            // The XAML sets the PlotWaveformViewModel, whose options dialog opens at GetLocation.
            InitializeComponent();
            (this.DataContext as PlotWaveformViewModel).GetControlLocation = new PlotWaveformViewModel.GetPoint(GetLocation);
        }

        /// <summary>
        /// Returns the screen point just below the bottom left corner of the control, in device-independent units.
        /// </summary>
        public Point GetLocation()
        {
            Point startPoint = PointToScreen(new Point(0.0, 0.0));
            PresentationSource source = PresentationSource.FromVisual(this);
            Point location = source.CompositionTarget.TransformFromDevice.Transform(startPoint);
            location.Y += ActualHeight;
            return location;
        }
    }
}
