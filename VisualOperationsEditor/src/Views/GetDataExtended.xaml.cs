using System.Windows.Controls;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for GetDataExtended.xaml
    /// </summary>
    public partial class GetDataExtended : UserControl
    {
        public GetDataExtended()
        {
            // Only loads the XAML; layout and bindings are declared in markup.
            InitializeComponent();
        }
    }
}
