// Stand-in for Syncfusion's cell renderers (Syncfusion.UI.Xaml.Grid.Cells, Syncfusion.SfGrid.WPF
// package). A grid keeps one renderer per cell type in SfDataGrid.CellRenderers; the columns hand
// each editor they make to the renderer of their type.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Syncfusion.UI.Xaml.Grid.Cells
{
    public class GridCellRendererBase
    {
        /// <summary>
        /// The editor of the cell being edited (the last one handed in).
        /// </summary>
        protected FrameworkElement CurrentCellRendererElement { get; private set; }

        internal void AttachEditElement(FrameworkElement element)
        {
            CurrentCellRendererElement = element;
            element.Loaded += OnEditElementLoaded;
        }

        /// <summary>
        /// Called when an editor is loaded in a cell going into edit; it takes the focus.
        /// </summary>
        protected virtual void OnEditElementLoaded(object sender, RoutedEventArgs e)
        {
            ((FrameworkElement)sender).Focus();
        }

        /// <summary>
        /// Puts text typed before the editor existed into a text editor.
        /// </summary>
        public virtual void PreviewTextInput(TextCompositionEventArgs e)
        {
            TextBox textBox = CurrentCellRendererElement as TextBox;
            if (textBox != null && !string.IsNullOrEmpty(e.Text))
            {
                textBox.Text = e.Text;
                textBox.CaretIndex = textBox.Text.Length;
            }
        }
    }

    public class GridCellComboBoxRenderer : GridCellRendererBase
    {
    }

    public class GridCellNumericRenderer : GridCellRendererBase
    {
    }
}
