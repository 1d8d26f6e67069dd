/*
 * Window code-behind that hooks the options view model's CloseWindow event to a handler that
 * closes this window.
 */
using System.Windows;
using System.Windows.Media;

namespace WeldMonitor.Views
{
    public partial class WeldMonitorOptions : Window
    {
        public WeldMonitorOptions()
        {
            InitializeComponent();
            ((ViewModel.WeldMonitorOptionsViewModel)DataContext).CloseWindow += new System.EventHandler(CloseView);
        }
        private void CloseView(object sender, System.EventArgs e)
        {
            // Walks up the visual tree to the first Window; since this is itself a Window, the
            // first pass closes it.
            UIElement element = this;
            while (element != null)
            {
                if (element is Window)
                {
                    (element as Window).Close();
                    break;
                }
                element = VisualTreeHelper.GetParent(element) as UIElement;
            }
        }
    }
}
