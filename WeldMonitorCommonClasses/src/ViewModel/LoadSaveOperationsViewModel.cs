/*
 * Backs a dialog that loads or saves the current state's operations by a path without an
 * extension. Browse turns the chosen file into that stem. Load asks
 * CurrentOperations.LoadOperations for it. Only when the load succeeds are the variable and
 * waveform-property repositories rebuilt from the new OperationList and the window closed; a
 * failed load keeps the dialog open. Save writes the current OperationList under the stem and
 * closes the window either way. Every button closes the window through CloseWindow.
 */
using System;
using System.ComponentModel;
using System.IO;
using Microsoft.Win32;
using WeldMonitorCommonClasses.Model;

namespace WeldMonitorCommonClasses.ViewModel
{
    /// <summary>
    /// Loads the operations to run into the state's CurrentOperations (a .xml diagram or a legacy
    /// .analysis file, named without its extension) or saves them as .xml. A successful load also
    /// finds the variables and waveform properties of the operations, which may ask for values.
    /// </summary>
    public class LoadSaveOperationsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised without a null check, so the view must subscribe before any button can close the
        /// dialog.
        /// </summary>
        public event EventHandler CloseWindow;

        private string operationsId;
        /// <summary>
        /// Path of the operations file without its extension.
        /// </summary>
        public string OperationsId
        {
            get { return operationsId; }
            set
            {
                operationsId = value;
                OnPropertyChanged("OperationsId");
            }
        }

        /// <summary>
        /// Read from the static holder on each access, so the dialog always acts on whichever state
        /// is current. Only the constructor tolerates a null state; the Load and Save paths
        /// dereference it directly.
        /// </summary>
        private WeldMonitorState State { get { return WeldMonitorStateStatic.WeldMonitorState; } }

        public LoadSaveOperationsViewModel()
        {
            // Starts from the current operations' Id, so Save writes back to where they came from.
            // It falls back to "" when there is no state, which leaves Load and Save disabled.
            OperationsId = State?.CurrentOperations.Id ?? "";
            BrowseButtonClick = new RelayCommand(BrowseButtonClickExecute, obj => true);
            LoadButtonClick = new RelayCommand(LoadButtonClickExecute, obj => !string.IsNullOrEmpty(OperationsId));
            // Save needs a loaded operation list as well as a path.
            SaveButtonClick = new RelayCommand(SaveButtonClickExecute, obj => !string.IsNullOrEmpty(OperationsId) && State.CurrentOperations.OperationList != null);
            CancelButtonClick = new RelayCommand(obj => CloseWindow(this, EventArgs.Empty), obj => true);
        }

        public System.Windows.Input.ICommand BrowseButtonClick { get; internal set; }
        private void BrowseButtonClickExecute(object obj)
        {
            // CheckFileExists is off so a new name can be typed for saving through this open
            // dialog.
            var dialog = new OpenFileDialog { Filter = "Operations (*.xml;*.analysis)|*.xml;*.analysis", CheckFileExists = false };
            if (dialog.ShowDialog() == true)
            {
                // The extension is dropped: picking C:\ops\weld.xml sets OperationsId to
                // C:\ops\weld.
                OperationsId = Path.Combine(Path.GetDirectoryName(dialog.FileName), Path.GetFileNameWithoutExtension(dialog.FileName));
            }
        }

        public System.Windows.Input.ICommand LoadButtonClick { get; internal set; }
        private void LoadButtonClickExecute(object obj)
        {
            if (State.CurrentOperations.LoadOperations(OperationsId, State.CalledFromService))
            {
                // These repositories are refreshed from the newly loaded list before the window
                // closes.
                VariableRepository.FindVariables(State.CurrentOperations.OperationList);
                WaveformPropertyRepository.FindWaveformPropertyOperations(State.CurrentOperations.OperationList);
                CloseWindow(this, EventArgs.Empty);
            }
        }

        public System.Windows.Input.ICommand SaveButtonClick { get; internal set; }
        private void SaveButtonClickExecute(object obj)
        {
            // SaveOperations returns nothing here, so the window closes whatever the outcome.
            State.CurrentOperations.SaveOperations(OperationsId);
            CloseWindow(this, EventArgs.Empty);
        }

        public System.Windows.Input.ICommand CancelButtonClick { get; internal set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
