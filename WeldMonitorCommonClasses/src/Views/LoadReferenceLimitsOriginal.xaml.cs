/*
 * A user control that, when its LoadReferenceLimitsOriginalViewModel raises CloseWindow, closes
 * the Window that contains it rather than itself. To do this it climbs the visual tree to the
 * nearest Window ancestor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using WeldMonitorCommonClasses.ViewModel;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for LoadReferenceLimitsOriginal.xaml
    /// </summary>
    public partial class LoadReferenceLimitsOriginal : UserControl
    {
        public LoadReferenceLimitsOriginal()
        {
            InitializeComponent();
            ((LoadReferenceLimitsOriginalViewModel)DataContext).CloseWindow += CloseView;
        }

        private void CloseView(object sender, EventArgs e)
        {
            DependencyObject win = this;
            // The climb starts at this control's parent, so the control must sit inside a Window's
            // visual tree when the event fires.
            do { win = VisualTreeHelper.GetParent(win) as UIElement; } while ((win is System.Windows.Window) == false);

            ((System.Windows.Window)win).Close();
        }
    }
}
