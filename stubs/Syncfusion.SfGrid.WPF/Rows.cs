// Stand-in for Syncfusion's current-cell and row access of SfDataGrid (Syncfusion.UI.Xaml.Grid,
// Syncfusion.SfGrid.WPF package), over the WPF DataGrid's current cell and built rows. Row
// indexes are record indexes in the grid's view (the header is not a row).
using System.Collections.Generic;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid.Cells;

namespace Syncfusion.UI.Xaml.Grid
{
    public struct RowColumnIndex
    {
        public RowColumnIndex(int rowIndex, int columnIndex)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public int RowIndex { get; private set; }
        public int ColumnIndex { get; private set; }
    }

    public class GridSelectionController
    {
        internal GridSelectionController(SfDataGrid grid)
        {
            CurrentCellManager = new GridCurrentCellManager(grid);
        }

        public GridCurrentCellManager CurrentCellManager { get; private set; }
    }

    public class GridCurrentCellManager
    {
        private readonly SfDataGrid grid;

        internal GridCurrentCellManager(SfDataGrid grid)
        {
            this.grid = grid;
        }

        public bool HasCurrentCell { get { return grid.CurrentCell.IsValid; } }

        /// <summary>
        /// Record index and display index of the current cell; -1, -1 when there is none.
        /// </summary>
        public RowColumnIndex CurrentRowColumnIndex
        {
            get
            {
                if (!HasCurrentCell)
                {
                    return new RowColumnIndex(-1, -1);
                }
                return new RowColumnIndex(grid.Items.IndexOf(grid.CurrentCell.Item), grid.CurrentCell.Column.DisplayIndex);
            }
        }

        /// <summary>
        /// Puts the current cell into edit; false if it can't be edited.
        /// </summary>
        public bool BeginEdit()
        {
            return grid.BeginEdit();
        }
    }

    public static class GridIndexResolver
    {
        /// <summary>
        /// Row index of a record index: the same number while it names a record, else -1.
        /// </summary>
        public static int ResolveToRowIndex(SfDataGrid grid, int recordIndex)
        {
            return recordIndex >= 0 && recordIndex < grid.Items.Count ? recordIndex : -1;
        }
    }

    public class RowGenerator
    {
        private readonly SfDataGrid grid;

        internal RowGenerator(SfDataGrid grid)
        {
            this.grid = grid;
        }

        /// <summary>
        /// The rows the grid has built (scrolled-out rows of a virtualizing grid are not built).
        /// </summary>
        public List<DataRowBase> Items
        {
            get
            {
                List<DataRowBase> rows = new List<DataRowBase>();
                for (int i = 0; i < grid.Items.Count; i++)
                {
                    DataGridRow row = grid.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
                    if (row != null)
                    {
                        rows.Add(new DataRow(grid, row, i));
                    }
                }
                return rows;
            }
        }
    }

    public class DataRowBase
    {
        public int RowIndex { get; protected set; }
    }

    public class DataRow : DataRowBase
    {
        internal DataRow(SfDataGrid grid, DataGridRow row, int rowIndex)
        {
            RowIndex = rowIndex;
            VisibleColumns = new List<DataColumnBase>();
            foreach (DataGridColumn column in grid.Columns)
            {
                if (column.Visibility == System.Windows.Visibility.Visible)
                {
                    VisibleColumns.Add(new DataColumnBase(column, row));
                }
            }
        }

        public List<DataColumnBase> VisibleColumns { get; private set; }
    }

    public class DataColumnBase
    {
        internal DataColumnBase(DataGridColumn column, DataGridRow row)
        {
            GridColumn = column;
            ColumnIndex = column.DisplayIndex;
            DataGridCell cell = column.GetCellContent(row)?.Parent as DataGridCell;
            IsEditing = cell != null && cell.IsEditing;
            GridColumn gridColumn = column as GridColumn;
            Renderer = gridColumn != null ? gridColumn.Renderer : null;
        }

        public DataGridColumn GridColumn { get; private set; }
        public int ColumnIndex { get; private set; }
        public bool IsEditing { get; private set; }
        public GridCellRendererBase Renderer { get; private set; }
    }
}
