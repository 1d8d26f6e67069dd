using System.Windows;
using System.Windows.Controls;
using VisualOperationsEditor.ViewModel;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for SendSocketMessage.xaml
    /// </summary>
    public partial class SendSocketMessage : UserControl
    {
        public SendSocketMessage()
        {
            // The XAML sets the SendSocketMessageViewModel, whose options dialog opens at GetLocation.
            InitializeComponent();
            (this.DataContext as SendSocketMessageViewModel).GetControlLocation = new SendSocketMessageViewModel.GetPoint(GetLocation);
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
