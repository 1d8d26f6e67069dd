using System;
using WeldMonitorCommonClasses.Model;

namespace WeldMonitorCommonClasses.ViewModel
{
    /// <summary>
    /// Waveform selector in a dialog. OK copies the checked rows into SelectedWaveforms; Canceled
    /// stays true unless OK closed the dialog.
    /// </summary>
    public class WaveformSelectorDialogViewModel : WaveformSelectorViewModel
    {
        public event EventHandler CloseWindow;

        private string title = "";
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged("Title");
            }
        }

        public bool Canceled { get; set; } = true;

        public WaveformSelectorDialogViewModel()
        {
            // Save keeps the filter settings here, so it needs a selector to write to.
            SavedDataSelector = new SavedDataSelector();
            OKButtonClick = new RelayCommand(OKButtonClickExecute, obj => true);
            CancelButtonClick = new RelayCommand(CancelButtonClickExecute, obj => true);
        }

        public System.Windows.Input.ICommand OKButtonClick { get; internal set; }
        private void OKButtonClickExecute(object obj)
        {
            Save();
            Canceled = false;
            CloseWindow(this, EventArgs.Empty);
        }

        public System.Windows.Input.ICommand CancelButtonClick { get; internal set; }
        private void CancelButtonClickExecute(object obj)
        {
            Canceled = true;
            CloseWindow(this, EventArgs.Empty);
        }
    }
}
