/*
 * Attachable behaviour for a DataGrid that scrolls the selected row into view each time the
 * selection changes. OnAttached subscribes to SelectionChanged and OnDetaching removes that
 * handler, so the grid keeps no reference to the behaviour once it is detached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace WeldMonitorCommonClasses.Views
{
    public class ScrollIntoViewBehavior: Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        }

        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is DataGrid)
            {
              DataGrid grid = sender as DataGrid;
              // A cleared selection leaves nothing to scroll to, so nothing is queued.
              if (grid.SelectedItem != null)
                {
                    // Queued on the dispatcher so the grid can process the selection change first;
                    // UpdateLayout then brings layout up to date, and the null column scrolls the
                    // row only.
                    grid.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        grid.UpdateLayout();
                        grid.ScrollIntoView(grid.SelectedItem, null);
                    }));
                }
              }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unsubscribing stops the grid from keeping this behaviour alive after detaching.
            this.AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
        }
    }
}
