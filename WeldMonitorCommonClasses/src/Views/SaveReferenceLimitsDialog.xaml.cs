/*
 * A dialog window that closes itself when its SaveReferenceLimitsDialogViewModel raises
 * CloseWindow. The view model is read from the DataContext right after InitializeComponent.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using WeldMonitorCommonClasses.ViewModel;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for SaveReferenceLimitsDialog.xaml
    /// </summary>
    public partial class SaveReferenceLimitsDialog : Window
    {
        public SaveReferenceLimitsDialog()
        {
            InitializeComponent();
            ((SaveReferenceLimitsDialogViewModel)DataContext).CloseWindow += CloseView;
        }

        private void CloseView(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
