/*
 * Code-behind for a window that closes itself when its LoadSaveOperationsViewModel raises
 * CloseWindow, letting the view model end the dialog without touching the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for LoadSaveOperations.xaml
    /// </summary>
    public partial class LoadSaveOperations : Window
    {
        public LoadSaveOperations()
        {
            // Must run before the subscription below, which casts DataContext to the view model; a
            // null or differently typed DataContext makes the constructor throw.
            InitializeComponent();

            ((ViewModel.LoadSaveOperationsViewModel)this.DataContext).CloseWindow += CloseView;
        }

        /// <summary>
        /// Runs when the view model raises CloseWindow.
        /// </summary>
        private void CloseView(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
