/*
 * Dialog window that closes on its view model's CloseWindow event. DataContext must already hold a
 * WaveformSelectorDialogViewModel when InitializeComponent returns, because the cast result is
 * used at once.
 */
using System;
using System.Windows;
using WeldMonitorCommonClasses.ViewModel;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for WaveformSelectorDialog.xaml
    /// </summary>
    public partial class WaveformSelectorDialog : Window
    {
        public WaveformSelectorDialog()
        {
            InitializeComponent();
            (DataContext as WaveformSelectorDialogViewModel).CloseWindow += CloseView;
        }

        private void CloseView(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
