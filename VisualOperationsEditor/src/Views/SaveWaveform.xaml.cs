/*
 * Code-behind that, after loading its XAML, gives its view model a delegate reporting the screen
 * position of the control's bottom-left corner.
 */
namespace VisualOperationsEditor.Views
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class SaveWaveform : UserControl
    {
        public SaveWaveform()
        {
            this.InitializeComponent();
            (this.DataContext as ViewModel.SaveWaveformViewModel).GetControlLocation = this.GetLocation;
        }

        public Point GetLocation()
        {
            Point p1 = this.PointToScreen(new Point(0, 0));
            PresentationSource source = PresentationSource.FromVisual(this);
            // Converting from device pixels to device-independent units keeps the point correct
            // under display scaling.
            Point p = source.CompositionTarget.TransformFromDevice.Transform(p1);
            // Adding the rendered height moves to the bottom edge, e.g. top 100 plus height 30
            // gives 130.
            p.Y = p.Y + this.ActualHeight;

            return p;
        }
    }
}
