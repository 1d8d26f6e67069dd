using System.Windows.Controls;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for GraphContainer.xaml
    /// </summary>
    public partial class GraphContainer : UserControl
    {
        public GraphContainer()
        {
            InitializeComponent();
        }
    }
}
