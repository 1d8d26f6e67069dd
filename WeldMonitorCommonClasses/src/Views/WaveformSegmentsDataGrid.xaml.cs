/*
 * User control whose grid, once its XAML is loaded, renders numeric cells with
 * GridCellNumericRendererExt in place of the renderer registered under "Numeric".
 */
using System.Windows.Controls;
using WeldMonitorCommonClasses.Model;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for WaveformSegmentsDataGrid.xaml
    /// </summary>
    public partial class WaveformSegmentsDataGrid : UserControl
    {
        public WaveformSegmentsDataGrid()
        {
            InitializeComponent();
            grid.CellRenderers.Remove("Numeric");
            grid.CellRenderers.Add("Numeric", new GridCellNumericRendererExt());

        }
    }
}
