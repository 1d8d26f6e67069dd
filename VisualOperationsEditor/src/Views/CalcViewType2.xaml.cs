using System.Windows.Controls;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for CalcViewType2.xaml
    /// </summary>
    public partial class CalcViewType2 : UserControl
    {
        public CalcViewType2()
        {
            // Only loads the XAML; layout and bindings are declared in markup.
            InitializeComponent();
        }
    }
}
