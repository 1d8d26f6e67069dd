using System.Windows.Controls;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for VectorLogic.xaml
    /// </summary>
    public partial class VectorLogic : UserControl
    {
        public VectorLogic()
        {
            // Only loads the XAML; layout and bindings are declared in markup.
            InitializeComponent();
        }
    }
}
