/*
 * Dialog window that closes itself when its view model raises CloseWindow. The constructor
 * subscribes right after InitializeComponent, so DataContext must already be a
 * WaveformInfoDialogViewModel by then.
 */
using System;
using System.Windows;
using WeldMonitorCommonClasses.ViewModel;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for WaveformInfoDialog.xaml
    /// </summary>
    public partial class WaveformInfoDialog : Window
    {
        public WaveformInfoDialog()
        {
            this.InitializeComponent();
            (DataContext as WaveformInfoDialogViewModel).CloseWindow += CloseView;
        }

        private void CloseView(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
