using System.Windows;
using System.Windows.Controls;
using VisualOperationsEditor.ViewModel;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for Statistics.xaml
    /// </summary>
    public partial class Statistics : UserControl
    {
        public Statistics()
        {
            // The XAML sets the StatisticsViewModel, whose options dialog opens at GetLocation.
            InitializeComponent();
            (this.DataContext as StatisticsViewModel).GetControlLocation = new StatisticsViewModel.GetPoint(GetLocation);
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
