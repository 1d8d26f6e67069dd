using System.Windows.Controls;

namespace WeldMonitorDataAcquisition.Views
{
    /// <summary>
    /// Interaction logic for InfoViewer.xaml
    /// </summary>
    public partial class InfoViewer : UserControl
    {
        public InfoViewer()
        {
            // Builds the controls declared in InfoViewer.xaml, including the TreeView bound to
            // ItemsView.
            InitializeComponent();
        }
    }
}
