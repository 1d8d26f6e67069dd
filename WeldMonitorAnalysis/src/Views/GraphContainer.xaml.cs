/*
 * Code-behind for a UserControl whose only work is loading its XAML in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace WeldMonitorAnalysis.Views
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
