using System.Windows.Controls;
using System.Windows;

using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Cells;

namespace WeldMonitorCommonClasses.Model
{
    public class GridCellComboBoxRendererExt : GridCellComboBoxRenderer
    {
        /// <summary>
        /// OnEditElementLoaded will be triggered when editor loaded in Editing state.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        protected override void OnEditElementLoaded(object sender, RoutedEventArgs e)
        {
            base.OnEditElementLoaded(sender, e);
            ComboBox combobox = sender as ComboBox;

            // Opening the list once the editor loads lets the user pick a value without a second
            // click on the cell.
            combobox.IsDropDownOpen = true;
        }
    }
}
