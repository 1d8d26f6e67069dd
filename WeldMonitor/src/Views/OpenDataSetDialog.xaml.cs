using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WeldMonitor.ViewModel;


namespace WeldMonitor.Views
{
    /// <summary>
    /// Interaction logic for OpenDataSetDialog.xaml
    /// </summary>
    public partial class OpenDataSetDialog : Window
    {
        public OpenDataSetDialog()
        {
            // InitializeComponent must set DataContext to an OpenDataSetDialogViewModel. If it is
            // null or of another type, the cast that follows throws.
            InitializeComponent();
            ((OpenDataSetDialogViewModel)DataContext).CloseWindow += CloseView;
        }


        /// <summary>
        /// Searches up the visual tree for a Window, and then closes it.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        private void CloseView(object sender, EventArgs e)
        {
            // The search starts at this dialog, which is itself a Window, so the first pass always
            // closes it and the parent walk never runs.
            UIElement cur = this;
            while (true)
            {
                if (cur is Window window)
                {
                    window.Close();
                    break;
                }
                cur = VisualTreeHelper.GetParent(cur) as UIElement;
                if (cur == null)
                    break;
            }
        }
    }
}
