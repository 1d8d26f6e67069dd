/*
 * Code-behind for a window that closes itself when its LoadOperationParametersViewModel raises
 * CloseWindow, letting the view model end the dialog without touching the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for LoadOperationParameters.xaml
    /// </summary>
    public partial class LoadOperationParameters : Window
    {
        public LoadOperationParameters()
        {
            // Must run before the subscription below, which reads DataContext and casts it to the
            // view model; if DataContext is null or another type there, the constructor throws.
            InitializeComponent();

            ((ViewModel.LoadOperationParametersViewModel)this.DataContext).CloseWindow += CloseView;
        }

        /// <summary>
        /// Handler for the view model's CloseWindow event; closing the window is its only action.
        /// </summary>
        private void CloseView(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
