using System.Windows;
using VisualOperationsEditor.ViewModel;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// The editor of the current operations. The XAML sets the VisualEditorViewModel, which hears of
    /// the connectors the user draws through the diagram's ConnectorChanged event.
    /// </summary>
    public partial class VisualEditorWindow : Window
    {
        public VisualEditorWindow()
        {
            InitializeComponent();
            diagram.ConnectorChanged += (this.DataContext as VisualEditorViewModel).ConnectorChanged;
        }

        /// <summary>
        /// Adds a block of the selected symbol to the diagram.
        /// </summary>
        private void Palette_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Input.ICommand add = (this.DataContext as VisualEditorViewModel).AddSymbolCommand;
            if (add.CanExecute(null))
            {
                add.Execute(null);
            }
        }
    }
}
