using System.Windows.Controls;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for CalcViewType1.xaml
    /// </summary>
    public partial class CalcViewType1 : UserControl
    {
        public CalcViewType1()
        {
            // Only loads the XAML; layout and bindings are declared in markup.
            InitializeComponent();
        }
    }
}
