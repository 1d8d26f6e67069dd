// Stand-in for Syncfusion's grid columns (Syncfusion.UI.Xaml.Grid, Syncfusion.SfGrid.WPF package):
// WPF DataGrid columns bound to the row item's MappingName path. Text shows in a TextBlock and is
// edited in a TextBox, check boxes toggle the value at once, combo boxes pick from ItemsSource.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Syncfusion.UI.Xaml.Grid.Cells;

namespace Syncfusion.UI.Xaml.Grid
{
    public abstract class GridColumn : DataGridBoundColumn
    {
        private string mappingName;

        /// <summary>
        /// Binding path of the cell value on the row item; the column sorts by it too.
        /// </summary>
        public string MappingName
        {
            get { return mappingName; }
            set
            {
                mappingName = value;
                Binding = new Binding(value);
                SortMemberPath = value;
            }
        }

        public string HeaderText
        {
            get { return Header as string; }
            set { Header = value; }
        }

        internal SfDataGrid Owner { get; set; }

        /// <summary>
        /// Key of this column's renderer in SfDataGrid.CellRenderers.
        /// </summary>
        internal virtual string CellType { get { return "TextBox"; } }

        internal GridCellRendererBase Renderer
        {
            get
            {
                GridCellRendererBase renderer = null;
                if (Owner != null)
                {
                    Owner.CellRenderers.TryGetValue(CellType, out renderer);
                }
                return renderer;
            }
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            TextBlock textBlock = new TextBlock { Margin = new Thickness(2, 0, 2, 0) };
            if (Binding != null)
            {
                textBlock.SetBinding(TextBlock.TextProperty, Binding);
            }
            return textBlock;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            FrameworkElement editor = CreateEditor();
            GridCellRendererBase renderer = Renderer;
            if (renderer != null)
            {
                renderer.AttachEditElement(editor);
            }
            return editor;
        }

        protected virtual FrameworkElement CreateEditor()
        {
            TextBox textBox = new TextBox();
            if (Binding != null)
            {
                textBox.SetBinding(TextBox.TextProperty, Binding);
            }
            return textBox;
        }
    }

    public class GridTextColumn : GridColumn
    {
        /// <summary>
        /// Cells show the bound value (the stand-in always does).
        /// </summary>
        public bool UseBindingValue { get; set; }
    }

    public class GridNumericColumn : GridColumn
    {
        internal override string CellType { get { return "Numeric"; } }
    }

    public class GridCheckBoxColumn : GridColumn
    {
        internal override string CellType { get { return "CheckBox"; } }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            return CreateEditor();
        }

        /// <summary>
        /// The check box writes to the item as soon as it is clicked: its binding is kept out of
        /// the row's edit (binding group), so no row commit is needed.
        /// </summary>
        protected override FrameworkElement CreateEditor()
        {
            CheckBox checkBox = new CheckBox { HorizontalAlignment = HorizontalAlignment.Center };
            if (MappingName != null)
            {
                checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding(MappingName)
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    BindingGroupName = "SfDataGridCheckBox"
                });
            }
            return checkBox;
        }
    }

    public class GridTemplateColumn : GridColumn
    {
        public static readonly DependencyProperty CellTemplateProperty = DependencyProperty.Register(
            "CellTemplate", typeof(DataTemplate), typeof(GridTemplateColumn));

        public DataTemplate CellTemplate
        {
            get { return (DataTemplate)GetValue(CellTemplateProperty); }
            set { SetValue(CellTemplateProperty, value); }
        }

        internal override string CellType { get { return "Template"; } }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            return Present(CellTemplate);
        }

        protected override FrameworkElement CreateEditor()
        {
            return Present(CellTemplate);
        }

        // Shows the row item through the template.
        private static FrameworkElement Present(DataTemplate template)
        {
            ContentPresenter presenter = new ContentPresenter { ContentTemplate = template };
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding());
            return presenter;
        }
    }
}
