using System.Windows.Controls;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for Convolution.xaml
    /// </summary>
    public partial class Convolution : UserControl
    {
        public Convolution()
        {
            // Only loads the XAML; layout and bindings are declared in markup.
            InitializeComponent();
        }
    }
}
