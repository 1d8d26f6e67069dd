/*
 * View model for a save-waveform symbol. It holds four settings: whether the id is given at
 * runtime, the waveform id, whether to read from a KVP, and the KVP key. OptionsCommand opens a
 * modal options dialog at the point returned by GetControlLocation and seeds its view model with
 * copies of these settings. The settings are copied back only when the dialog was not canceled.
 * The same four values are saved to and loaded from a string dictionary.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using VisualOperationsEditor.Views;
using WeldMonitorCommonClasses.ViewModel;

namespace VisualOperationsEditor.ViewModel
{
    class SaveWaveformViewModel : ISymbolViewModel, INotifyPropertyChanged
    {

        public bool SpecifyIdAtRuntime { get; set; } = false;

        public string WaveformId { get; set; } = "";
        public bool ReadFromKvp { get; set; } = false;
        public string KvpKey { get; set; } = "";
        public SaveWaveformViewModel()
        {
            CreateOptionsCommand();
        }


        public System.Windows.Input.ICommand OptionsCommand { get; internal set; }
        private bool CanExecuteOptionsCommand(object obj)
        {
            return true;
        }
        private void CreateOptionsCommand()
        {
            OptionsCommand = new RelayCommand(OptionsCommandExecute, CanExecuteOptionsCommand);
        }
        private void OptionsCommandExecute(object obj)
        {
            // GetControlLocation is called without a null check, so the owner must assign it
            // before the command runs.
            Point p = GetControlLocation();
            SaveWaveformOptions saveWaveformOptions = new SaveWaveformOptions();
            SaveWaveformOptionsViewModel vm = saveWaveformOptions.DataContext as SaveWaveformOptionsViewModel;

            vm.SpecifyIdAtRuntime = SpecifyIdAtRuntime;
            vm.WaveformId = WaveformId;
            vm.ReadFromKvp = ReadFromKvp;
            vm.KvpKey = KvpKey;

            saveWaveformOptions.Left = p.X;
            saveWaveformOptions.Top = p.Y;
            // OnLoaded runs once the dialog's actual Height is known, so the position can be
            // clamped before the user sees the dialog.
            saveWaveformOptions.Loaded += OnLoaded;

            saveWaveformOptions.ShowDialog();

            // The dialog edits its own view model, so cancelling leaves this symbol's settings
            // untouched.
            if (vm.Canceled == false)
            {
                SpecifyIdAtRuntime = vm.SpecifyIdAtRuntime;
                WaveformId = vm.WaveformId;
                ReadFromKvp = vm.ReadFromKvp;
                KvpKey = vm.KvpKey;
            }
        }

        public delegate Point GetPoint();
        public GetPoint GetControlLocation { get; set; }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SaveWaveformOptions opts = sender as SaveWaveformOptions;
            // This keeps the dialog's bottom edge inside the main window. For example, with the
            // main window at Top 100 and Height 800 (bottom 900), a dialog at Top 700 and Height
            // 300 would reach 1000, so it moves to Top 600.
            if (opts.Top + opts.Height > Application.Current.MainWindow.Top + Application.Current.MainWindow.Height)
            {
                opts.Top = Application.Current.MainWindow.Top + Application.Current.MainWindow.Height - opts.Height;
            }
        }

        public void LoadParameters(Dictionary<string, string> parameters)
        {
            try
            {
                bool temp = false;
                // A value that fails to parse leaves temp false, so unreadable text loads as false
                // instead of throwing.
                bool.TryParse(parameters["SpecifyIdAtRuntime"], out temp);
                SpecifyIdAtRuntime = temp;

                WaveformId = parameters["WaveformId"];

                bool.TryParse(parameters["ReadFromKvp"], out temp);
                ReadFromKvp = temp;

                KvpKey = parameters["KvpKey"];

            }
            catch
            {
                SpecifyIdAtRuntime = false;
                WaveformId = "";
                ReadFromKvp = false;
                KvpKey = "";
            }
        }

        public Dictionary<string, string> SaveParameters()
        {
            Dictionary<string, string> retVal = new Dictionary<string, string>();

            // bool.ToString writes "True" or "False", which bool.TryParse reads back in
            // LoadParameters.
            retVal.Add("SpecifyIdAtRuntime", SpecifyIdAtRuntime.ToString());
            retVal.Add("WaveformId", WaveformId);
            retVal.Add("ReadFromKvp", ReadFromKvp.ToString());
            retVal.Add("KvpKey", KvpKey);
            return retVal;
        }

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
