using System.Windows.Controls;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for DisplayExecutionTime.xaml
    /// </summary>
    public partial class DisplayExecutionTime : UserControl
    {
        public DisplayExecutionTime()
        {
            InitializeComponent();
        }
    }
}
