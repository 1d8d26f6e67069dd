/*
 * Holds an export-waveform symbol's four settings: the runtime flag, the folder, the file name and
 * the file type. OptionsCommand copies them into a modal options dialog and places the dialog at
 * the point returned by GetControlLocation. OnLoaded pulls the dialog up if it would run past the
 * main window's bottom edge. When the dialog closes, the values are copied back only if it was not
 * canceled. LoadParameters and SaveParameters move the same four values to and from a string
 * dictionary under fixed keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using VisualOperationsEditor.Views;
using WeldMonitorCommonClasses.ViewModel;

namespace VisualOperationsEditor.ViewModel
{
    internal class ExportWaveformViewModel : ISymbolViewModel, INotifyPropertyChanged
    {
        public delegate Point GetPoint();
        public bool SpecifyAtRuntime { get; set; } = false;

        public string ExportFileFolder { get; set; } = "";

        public string ExportFileName { get; set; } = "";

        public string ExportFileType { get; set; } = "CSV";

        public ExportWaveformViewModel()
        {
            CreateOptionsCommand();
        }

        public ICommand OptionsCommand { get; internal set; }
        private bool CanExecuteOptionsCommand(object obj)
        {
            return true;
        }

        private void CreateOptionsCommand()
        {
            OptionsCommand = new RelayCommand(new Action<object>(this.OptionsCommandExecute), new Func<object, bool>(this.CanExecuteOptionsCommand));
        }

        /// <summary>
        /// GetControlLocation is invoked without a check, so it must be assigned before this
        /// command runs. ShowDialog blocks until the dialog closes, which is why the Canceled test
        /// after it sees the final result.
        /// </summary>
        private void OptionsCommandExecute(object obj)
        {
            Point controlLocation = GetControlLocation();
            ExportWaveformOptions exportWaveformOptions = new ExportWaveformOptions();
            ExportWaveformOptionsViewModel exportWaveformOptionsViewModel = exportWaveformOptions.DataContext as ExportWaveformOptionsViewModel;
            exportWaveformOptionsViewModel.SpecifyAtRuntime = SpecifyAtRuntime;
            exportWaveformOptionsViewModel.ExportFileFolder = ExportFileFolder;
            exportWaveformOptionsViewModel.ExportFileName = ExportFileName;
            exportWaveformOptionsViewModel.SelectedFileType = ExportFileType;
            exportWaveformOptions.Left = controlLocation.X;
            exportWaveformOptions.Top = controlLocation.Y;
            exportWaveformOptions.Loaded += OnLoaded;
            exportWaveformOptions.ShowDialog();
            // On cancel, this view model keeps its earlier values untouched.
            if (!exportWaveformOptionsViewModel.Canceled)
            {
                SpecifyAtRuntime = exportWaveformOptionsViewModel.SpecifyAtRuntime;
                ExportFileFolder = exportWaveformOptionsViewModel.ExportFileFolder;
                ExportFileName = exportWaveformOptionsViewModel.ExportFileName;
                ExportFileType = exportWaveformOptionsViewModel.SelectedFileType;
            }
        }

        public GetPoint GetControlLocation { get; set; }

        /// <summary>
        /// Runs when the dialog has loaded. For example, a main window with Top 100 and Height 800
        /// ends at 900. A dialog at Top 700 with Height 300 would end at 1000, so its Top becomes
        /// 900 - 300 = 600 and it lines up with the main window's bottom edge.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ExportWaveformOptions window = sender as ExportWaveformOptions;
            // Shift control up if it extends off bottom of main window.
            if (window.Top + window.Height > Application.Current.MainWindow.Top + Application.Current.MainWindow.Height)
            {
                window.Top = Application.Current.MainWindow.Top + Application.Current.MainWindow.Height - window.Height;
            }
        }

        /// <summary>
        /// A missing key throws, and the catch then resets all four values, including any already
        /// read, so a partial dictionary never leaves a mix. The reset file type is an empty
        /// string, not "CSV". An unparseable SpecifyAtRuntime becomes false, because TryParse's
        /// return value is ignored and its out value is false on failure.
        /// </summary>
        public void LoadParameters(Dictionary<string, string> parameters)
        {
            try
            {
                bool.TryParse(parameters["SpecifyAtRuntime"], out bool value);
                SpecifyAtRuntime = value;
                ExportFileFolder = parameters["ExportFileFolder"];
                ExportFileName = parameters["ExportFileName"];
                ExportFileType = parameters["ExportFileType"];
            }
            catch
            {
                SpecifyAtRuntime = false;
                ExportFileFolder = "";
                ExportFileName = "";
                ExportFileType = "";
            }
        }

        public Dictionary<string, string> SaveParameters()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // bool.ToString writes "True" or "False", which bool.TryParse in LoadParameters reads
            // back, so the two methods round-trip.
            parameters.Add("SpecifyAtRuntime", SpecifyAtRuntime.ToString());
            parameters.Add("ExportFileFolder", ExportFileFolder);
            parameters.Add("ExportFileName", ExportFileName);
            parameters.Add("ExportFileType", ExportFileType);
            return parameters;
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
