using System;
using System.Windows.Input;
using WeldMonitorCommonClasses.ViewModel;

namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// Model for the Load Waveform options dialog: the waveform selector over the stored waveforms
    /// plus the choice to name the waveforms at runtime or through an operation parameter. The
    /// waveform list is read from the database when the dialog is created, before the owner hands
    /// in its SavedDataSelector. Canceled stays true unless Save runs.
    /// </summary>
    internal class LoadWaveformOptionsViewModel : WaveformSelectorViewModel
    {
        public event EventHandler CloseWindow;
        public bool Canceled { get; set; } = true;

        private bool specifyAtRuntime = false;
        public bool SpecifyAtRuntime { get { return specifyAtRuntime; } set { specifyAtRuntime = value; OnPropertyChanged("SpecifyAtRuntime"); } }
        private bool readFromOperationParameter = false;
        public bool ReadFromOperationParameter { get { return readFromOperationParameter; } set { readFromOperationParameter = value; OnPropertyChanged("ReadFromOperationParameter"); } }
        private string operationParameterKey = "";
        public string OperationParameterKey { get { return operationParameterKey; } set { operationParameterKey = value; OnPropertyChanged("OperationParameterKey"); } }

        public LoadWaveformOptionsViewModel()
        {
            InitializeWaveforms();
            SaveCommand = new RelayCommand(SaveCommandExecute, obj => true);
            CancelCommand = new RelayCommand(obj => CloseWindow(this, EventArgs.Empty), obj => true);
        }

        public ICommand SaveCommand { get; internal set; }
        public ICommand CancelCommand { get; internal set; }

        private void SaveCommandExecute(object obj)
        {
            // Save copies the checked rows into SelectedWaveforms and keeps the filter settings.
            Save();
            Canceled = false;
            CloseWindow(this, EventArgs.Empty);
        }
    }
}
