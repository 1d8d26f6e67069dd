/*
 * Builds the grid control and registers GridCellComboBoxRendererExt for its "ComboBox" cells, so
 * their editor opens its drop-down as soon as it loads.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using WeldMonitorCommonClasses.Model;

using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Cells;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for WeldMonitorDataGrid2.xaml
    /// </summary>
    public partial class WeldMonitorDataGrid2 : UserControl
    {
        public WeldMonitorDataGrid2()
        {
            InitializeComponent();

            // The existing renderer under this key is removed before the replacement is added
            // under the same key.
            dataGrid.CellRenderers.Remove("ComboBox");
            dataGrid.CellRenderers.Add("ComboBox", new GridCellComboBoxRendererExt());
        }      
    }
}
