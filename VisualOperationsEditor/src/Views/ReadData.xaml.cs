using System.Windows.Controls;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for ReadData.xaml
    /// </summary>
    public partial class ReadData : UserControl
    {
        public ReadData()
        {
            // Only loads the XAML; layout and bindings are declared in markup.
            InitializeComponent();
        }
    }
}
