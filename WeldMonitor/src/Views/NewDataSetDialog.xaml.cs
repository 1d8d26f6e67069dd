using System;
using System.Dynamic;
using System.Windows;
using System.Windows.Media;


namespace WeldMonitor.Views
{
    /// <summary>
    /// Interaction logic for NewDataSetDialog.xaml
    /// </summary>
    public partial class NewDataSetDialog : Window
    {
        public NewDataSetDialog()
        {
            // InitializeComponent must set DataContext to a NewDataSetDialogViewModel. If it is
            // null or of another type, the cast that follows throws.
            InitializeComponent();
            ((ViewModel.NewDataSetDialogViewModel)DataContext).CloseWindow += CloseView;
        }


        /// <summary>
        /// Searches up the visual tree for a Window, and then closes it.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        private void CloseView(object sender, EventArgs e)
        {
            // The search starts at this dialog, which is itself a Window, so the first pass always
            // closes it.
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
