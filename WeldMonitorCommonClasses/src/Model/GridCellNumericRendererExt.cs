using System.Globalization;
using System.Linq;
using System.Windows.Input;

using Syncfusion.UI.Xaml.Grid.Cells;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// Numeric cell renderer of the segment grid (WaveformSegmentsDataGrid): a key typed on a cell
    /// that is not yet editing goes into the editor only if it can start a number (digit, sign or
    /// decimal separator).
    /// </summary>
    public class GridCellNumericRendererExt : GridCellNumericRenderer
    {
        public override void PreviewTextInput(TextCompositionEventArgs e)
        {
            string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (e.Text.All(c => char.IsDigit(c) || c == '-' || c == '+' || separator.IndexOf(c) >= 0))
            {
                base.PreviewTextInput(e);
            }
        }
    }
}
