/*
 * Code-behind for a window that closes itself when its VariablesDialogViewModel raises
 * CloseWindow, letting the view model end the dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for VariablesDialog.xaml
    /// </summary>
    public partial class VariablesDialog : Window
    {

        public VariablesDialog()
        {
            // Must precede the subscription below, which casts DataContext to the view model and
            // throws if it is null or another type.
            InitializeComponent();

            ((ViewModel.VariablesDialogViewModel)this.DataContext).CloseWindow += CloseView;
        }



        /// <summary>
        /// Runs when the view model raises CloseWindow.
        /// </summary>
        private void CloseView(object sender, EventArgs e)
        {
            Close();
        }
    }
}
