// Stand-in for Syncfusion's data grid control SfDataGrid (Syncfusion.UI.Xaml.Grid,
// Syncfusion.SfGrid.WPF package): a plain WPF DataGrid with the members the project uses. Rows,
// cells, editing, column resizing and sorting are WPF's; there is no filter row or filter popup,
// so FilterChanged is never raised and the saved state holds the sort order only.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.Grid.Cells;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Grid")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Grid.Cells")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Data")]

namespace Syncfusion.UI.Xaml.Grid
{
    /// <summary>
    /// Syncfusion's SfDataGrid is its own control rather than a WPF DataGrid, so WPF DataGrid
    /// members reachable here are not found on it.
    /// </summary>
    public class SfDataGrid : DataGrid
    {
        public static readonly DependencyProperty RecordContextMenuProperty = DependencyProperty.Register(
            "RecordContextMenu", typeof(ContextMenu), typeof(SfDataGrid));

        public SfDataGrid()
        {
            // Rows are added and removed by the view models' commands, and the records are the
            // data items only (no new-row placeholder).
            CanUserAddRows = false;
            CanUserDeleteRows = false;
            // No "Template" renderer is registered here, so a GridTemplateColumn gets null from
            // Renderer and its editor is never handed to a renderer; Syncfusion's grid registers a
            // renderer for each column type it ships, templates included.
            CellRenderers = new Dictionary<string, GridCellRendererBase>
            {
                { "TextBox", new GridCellRendererBase() },
                { "CheckBox", new GridCellRendererBase() },
                { "ComboBox", new GridCellComboBoxRenderer() },
                { "Numeric", new GridCellNumericRenderer() }
            };
            View = new CollectionViewAdv(this);
            SelectionController = new GridSelectionController(this);
            RowGenerator = new RowGenerator(this);
            ColumnHeaderStyle = HeaderCellStyle();
            Columns.CollectionChanged += ColumnsChanged;
        }

#pragma warning disable 67 // the stand-in has no filter UI
        public event EventHandler<GridFilterEventArgs> FilterChanged;
#pragma warning restore 67

        public Dictionary<string, GridCellRendererBase> CellRenderers { get; private set; }

        public CollectionViewAdv View { get; private set; }

        public GridSelectionController SelectionController { get; private set; }

        public RowGenerator RowGenerator { get; private set; }

        /// <summary>
        /// Opened on a right click on a row, with a GridRecordContextMenuInfo for the row as its
        /// DataContext and the grid as its PlacementTarget.
        /// </summary>
        public ContextMenu RecordContextMenu
        {
            get { return (ContextMenu)GetValue(RecordContextMenuProperty); }
            set { SetValue(RecordContextMenuProperty, value); }
        }

        /// <summary>
        /// The header cell of a shown column; null while the column's header is not built.
        /// </summary>
        public GridHeaderCellControl GetHeaderCell(DataGridColumn column)
        {
            foreach (DataGridColumnHeader header in Descendants<DataGridColumnHeader>(this))
            {
                if (header.Column == column)
                {
                    foreach (GridHeaderCellControl cell in Descendants<GridHeaderCellControl>(header))
                    {
                        return cell;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the grid's sort order (when options.SerializeSorting) to the stream, one
        /// "sort", property, direction line per sort column. The stream is left open.
        /// </summary>
        public void Serialize(Stream stream, SerializationOptions options)
        {
            // Of the options, only SerializeSorting is read. Syncfusion's grid writes XML that can
            // also cover columns, grouping, filters and summaries, so state saved by it and these
            // tab-separated lines can't be read by each other.
            StreamWriter writer = new StreamWriter(stream, System.Text.Encoding.UTF8, 1024, true);
            if (options.SerializeSorting)
            {
                foreach (SortDescription sort in Items.SortDescriptions)
                {
                    writer.WriteLine("sort\t" + sort.PropertyName + "\t" + sort.Direction);
                }
            }
            writer.Flush();
        }

        /// <summary>
        /// Reads what Serialize wrote and, when options.DeserializeSorting, puts that sort order
        /// back. The stream is left open.
        /// </summary>
        public void Deserialize(Stream stream, DeserializationOptions options)
        {
            // Only DeserializeSorting is read; the other flags change nothing here. Lines that are
            // not three tab-separated parts starting with "sort" are skipped.
            if (!options.DeserializeSorting)
            {
                return;
            }
            List<SortDescription> sorts = new List<SortDescription>();
            using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8, false, 1024, true))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length == 3 && parts[0] == "sort")
                    {
                        sorts.Add(new SortDescription(parts[1], (ListSortDirection)Enum.Parse(typeof(ListSortDirection), parts[2])));
                    }
                }
            }
            Items.SortDescriptions.Clear();
            foreach (DataGridColumn column in Columns)
            {
                column.SortDirection = null;
            }
            foreach (SortDescription sort in sorts)
            {
                Items.SortDescriptions.Add(sort);
                foreach (DataGridColumn column in Columns)
                {
                    if (column.SortMemberPath == sort.PropertyName)
                    {
                        column.SortDirection = sort.Direction;
                    }
                }
            }
        }

        /// <summary>
        /// Generated columns become grid columns, so they use the grid's cell renderers.
        /// </summary>
        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            GridColumn column = e.PropertyType == typeof(bool) ? (GridColumn)new GridCheckBoxColumn() : new GridTextColumn();
            column.MappingName = e.PropertyName;
            column.HeaderText = e.PropertyName;
            e.Column = column;
            base.OnAutoGeneratingColumn(e);
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            DataGridRow row = Ancestor<DataGridRow>(e.OriginalSource as DependencyObject);
            if (RecordContextMenu != null && row != null)
            {
                // This stub's GridRecordContextMenuInfo carries only the record, without the grid
                // reference that Syncfusion's context menu info also gives.
                RecordContextMenu.DataContext = new GridRecordContextMenuInfo(row.Item);
                RecordContextMenu.PlacementTarget = this;
                RecordContextMenu.Placement = PlacementMode.MousePoint;
                RecordContextMenu.IsOpen = true;
                e.Handled = true;
            }
        }

        private void ColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (object column in e.NewItems)
                {
                    GridColumn gridColumn = column as GridColumn;
                    if (gridColumn != null)
                    {
                        gridColumn.Owner = this;
                    }
                }
            }
        }

        // Column headers show their content in a GridHeaderCellControl, with a gripper on the
        // right edge to resize the column.
        private static Style HeaderCellStyle()
        {
            FrameworkElementFactory cell = new FrameworkElementFactory(typeof(GridHeaderCellControl));
            cell.SetValue(ContentControl.ContentProperty, new TemplateBindingExtension(ContentControl.ContentProperty));
            cell.SetValue(ContentControl.ContentTemplateProperty, new TemplateBindingExtension(ContentControl.ContentTemplateProperty));
            cell.SetValue(MarginProperty, new Thickness(4, 2, 8, 2));
            cell.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);

            FrameworkElementFactory gripper = new FrameworkElementFactory(typeof(Thumb), "PART_RightHeaderGripper");
            gripper.SetValue(WidthProperty, 6.0);
            gripper.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            gripper.SetValue(CursorProperty, Cursors.SizeWE);
            gripper.SetValue(OpacityProperty, 0.0);

            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, SystemColors.ControlBrush);
            border.SetValue(Border.BorderBrushProperty, SystemColors.ControlDarkBrush);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(0, 0, 1, 1));
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(System.Windows.Controls.Grid));
            panel.AppendChild(border);
            panel.AppendChild(cell);
            panel.AppendChild(gripper);

            Style style = new Style(typeof(DataGridColumnHeader));
            style.Setters.Add(new Setter(TemplateProperty, new ControlTemplate(typeof(DataGridColumnHeader)) { VisualTree = panel }));
            return style;
        }

        private static IEnumerable<T> Descendants<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                {
                    yield return (T)child;
                }
                foreach (T descendant in Descendants<T>(child))
                {
                    yield return descendant;
                }
            }
        }

        private static T Ancestor<T>(DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
            {
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return (T)element;
        }
    }

    /// <summary>
    /// Holds the content of a column header (see SfDataGrid.GetHeaderCell).
    /// </summary>
    public class GridHeaderCellControl : ContentControl
    {
    }

    public class GridFilterEventArgs : EventArgs
    {
    }

    /// <summary>
    /// DataContext of the record context menu: the row item it was opened on.
    /// </summary>
    public class GridRecordContextMenuInfo
    {
        public GridRecordContextMenuInfo(object record)
        {
            Record = record;
        }

        public object Record { get; private set; }
    }

    public class SerializationOptions
    {
        public bool SerializeCaptionSummary { get; set; } = true;
        public bool SerializeColumns { get; set; } = true;
        public bool SerializeDetailsViewDefinition { get; set; } = true;
        public bool SerializeGrouping { get; set; } = true;
        public bool SerializeGroupSummaries { get; set; } = true;
        public bool SerializeStackedHeaders { get; set; } = true;
        public bool SerializeTableSummaries { get; set; } = true;
        public bool SerializeUnBoundRows { get; set; } = true;
        public bool SerializeFiltering { get; set; } = true;
        public bool SerializeSorting { get; set; } = true;
    }

    public class DeserializationOptions
    {
        public bool DeserializeCaptionSummary { get; set; } = true;
        public bool DeserializeColumns { get; set; } = true;
        public bool DeserializeDetailsViewDefinition { get; set; } = true;
        public bool DeserializeGrouping { get; set; } = true;
        public bool DeserializeGroupSummaries { get; set; } = true;
        public bool DeserializeStackedHeaders { get; set; } = true;
        public bool DeserializeTableSummaries { get; set; } = true;
        public bool DeserializeUnBoundRows { get; set; } = true;
        public bool DeserializeFiltering { get; set; } = true;
        public bool DeserializeSorting { get; set; } = true;
    }
}
