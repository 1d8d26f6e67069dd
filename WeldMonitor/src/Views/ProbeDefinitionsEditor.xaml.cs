using System.Windows.Controls;


namespace WeldMonitor.Views
{
    /// <summary>
    /// Interaction logic for ProbeDefinitionsEditor.xaml
    /// </summary>
    public partial class ProbeDefinitionsEditor : UserControl
    {
        /// <summary>
        /// This view has no logic of its own beyond loading its XAML content.
        /// </summary>
        public ProbeDefinitionsEditor()
        {
            InitializeComponent();
        }
    }
}
