/*
 * Extends the Syncfusion grid so that typing on a selected cell that is not being edited starts
 * editing and passes the typed text into that cell's editor.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Syncfusion.UI.Xaml.Grid;

namespace WeldMonitorCommonClasses.Model
{
    public class SfDataGridExt : SfDataGrid
    {
        public SfDataGridExt() : base()
        {
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            if (!SelectionController.CurrentCellManager.HasCurrentCell)
            {
                base.OnTextInput(e);
                return;
            }

            var rowColumnIndex = SelectionController.CurrentCellManager.CurrentRowColumnIndex;
            int rowIndex = Syncfusion.UI.Xaml.Grid.GridIndexResolver.ResolveToRowIndex(this, rowColumnIndex.RowIndex);


            var currentDataRow = this.RowGenerator.Items.FirstOrDefault(item => item.RowIndex == rowColumnIndex.RowIndex);

            if (currentDataRow != null && currentDataRow is DataRow)
            {

                var currentColumn = (currentDataRow as DataRow).VisibleColumns.FirstOrDefault(column => column.ColumnIndex == rowColumnIndex.ColumnIndex);

                char c;
                char.TryParse(e.Text, out c);
                // Short-circuit evaluation means BeginEdit runs only after the column checks pass;
                // template columns are left to the base handling.
                if (currentColumn != null && !(currentColumn.GridColumn is GridTemplateColumn) && !currentColumn.IsEditing && SelectionController.CurrentCellManager.BeginEdit())
                {
                    currentColumn.Renderer.PreviewTextInput(e);
                }
            }

            // The base handler still runs in every case, after the editor has received the text.
            base.OnTextInput(e);
        }
    }
}
