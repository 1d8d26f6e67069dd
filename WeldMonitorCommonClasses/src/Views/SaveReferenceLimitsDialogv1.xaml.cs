/*
 * A dialog window that closes itself when its SaveReferenceLimitsDialogv1ViewModel raises
 * CloseWindow. The view model is read from the DataContext right after InitializeComponent.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using WeldMonitorCommonClasses.ViewModel;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for SaveReferenceLimitsDialogv1.xaml
    /// </summary>
    public partial class SaveReferenceLimitsDialogv1 : Window
    {
        public SaveReferenceLimitsDialogv1()
        {
            InitializeComponent();
            ((SaveReferenceLimitsDialogv1ViewModel)DataContext).CloseWindow += CloseView;
        }

        private void CloseView(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
