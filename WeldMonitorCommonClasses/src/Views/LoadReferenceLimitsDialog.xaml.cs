/*
 * A dialog window that closes itself when its LoadReferenceLimitsDialogViewModel raises
 * CloseWindow. The view model is read from the DataContext right after InitializeComponent.
 */
using System;
using System.Windows;
using System.Windows.Controls;


using WeldMonitorCommonClasses.ViewModel;


namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for LoadReferenceLimitsDialog.xaml
    /// </summary>
    public partial class LoadReferenceLimitsDialog : Window
    {
        public LoadReferenceLimitsDialog()
        {
            InitializeComponent();
            ((LoadReferenceLimitsDialogViewModel)DataContext).CloseWindow += CloseView;
        }

        private void CloseView(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
