/*
 * Dialog window that closes when its WaveformPropertiesDialogViewModel raises CloseWindow. The
 * subscription reads DataContext straight after InitializeComponent, so the XAML must supply that
 * view model by then.
 */
using System;
using System.Windows;
using WeldMonitorCommonClasses.ViewModel;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for WaveformPropertiesDialog.xaml
    /// </summary>
    public partial class WaveformPropertiesDialog : Window
    {
        public WaveformPropertiesDialog()
        {
            InitializeComponent();
            (DataContext as WaveformPropertiesDialogViewModel).CloseWindow += CloseView;
        }

        private void CloseView(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
