/*
 * Backs a load-waveform symbol in the editor. It records either a fixed list of saved waveform
 * GUIDs, or that the choice is made at runtime, or that it is read from an operation parameter.
 * OptionsCommand opens a modal options dialog seeded from these properties and copies the results
 * back only when the dialog is not canceled. LoadParameters and SaveParameters move the same
 * settings into and out of a string dictionary keyed by setting name.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;

using NLog;

using Operations.Model;
using WeldMonitorCommonClasses.ViewModel;
using WeldMonitorCommonClasses.Model;

namespace VisualOperationsEditor.ViewModel
{
    class LoadWaveformViewModel : WaveformSelectorViewModel, ISymbolViewModel
    {
        /// <summary>
        /// Passed into the options dialog and replaced by the dialog's stream after each accepted
        /// edit; SaveParameters does not write it.
        /// </summary>
        public MemoryStream SavedDataGridFiltersAndSorts { get; set; }

        #region ISymbolViewModel

        public delegate Point GetPoint();
        public GetPoint GetControlLocation { get; set; }

        #endregion ISymbolViewModel

        /// <summary>
        /// After an accepted edit, OptionsCommandExecute gives this object the same list instance
        /// it stores in SelectedWaveformGuids.
        /// </summary>
        public LoadWaveform loadWaveformVisualEditor { get; set; } = new LoadWaveform();

        public bool SpecifyAtRuntime { get; set; } = false;
        public bool ReadFromOperationParameter { get; set; } = false;
        public string OperationParameterId { get; set; } = "";

        /// <summary>
        /// Acts as the waveform list only when SpecifyAtRuntime and ReadFromOperationParameter are
        /// both false; in the other modes it is neither seeded into the dialog nor saved.
        /// </summary>
        public List<Guid> SelectedWaveformGuids { get; set; } = new List<Guid>();

        public LoadWaveformViewModel()
        {
            CreateOptionsCommand();
            SavedDataSelector = new SavedDataSelector();
        }
        #region Commands

        #region LocalSourceCommand

        public ICommand OptionsCommand { get; internal set; }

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
            try
            {
                Views.LoadWaveformOptions options = new Views.LoadWaveformOptions();
                LoadWaveformOptionsViewModel optionsViewModel = options.DataContext as LoadWaveformOptionsViewModel;
                optionsViewModel.SavedDataSelector = SavedDataSelector;
                optionsViewModel.SpecifyAtRuntime = SpecifyAtRuntime;
                // The dialog gets a fixed selection only in fixed-list mode, and only when at
                // least one id is stored.
                if (!SpecifyAtRuntime && !ReadFromOperationParameter)
                {
                    if (SelectedWaveformGuids.Count > 0)
                    {
                        optionsViewModel.SetSelectedWaveforms(SelectedWaveformGuids);
                    }
                }
                ((WaveformSelectorGridViewModel)optionsViewModel).SavedFiltersAndSorts = SavedDataGridFiltersAndSorts;
                optionsViewModel.ReadFromOperationParameter = ReadFromOperationParameter;
                optionsViewModel.OperationParameterKey = OperationParameterId;

                options.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                options.Owner = Application.Current.MainWindow;
                // ShowDialog blocks until the dialog closes, so the code below reads the user's
                // final choices.
                options.ShowDialog();

                // A canceled dialog leaves every property of this view model as it was.
                if(false == optionsViewModel.Canceled)
                {
                    SpecifyAtRuntime = optionsViewModel.SpecifyAtRuntime;
                    // A fresh list replaces the old one rather than clearing it, so any list
                    // handed out earlier is left as it was.
                    SelectedWaveformGuids = new List<Guid>();
                    foreach (DataVector item in optionsViewModel.SelectedWaveforms)
                    {
                        SelectedWaveformGuids.Add(item.DbGuid);
                    }
                    loadWaveformVisualEditor.SelectedWaveformGuids = SelectedWaveformGuids;

                    // The stream is read back only after SaveGrid has run on the dialog's
                    // selector.
                    options.waveformSelector.SaveGrid();
                    SavedDataGridFiltersAndSorts = ((WaveformSelectorGridViewModel)optionsViewModel).SavedFiltersAndSorts;
                    ReadFromOperationParameter = optionsViewModel.ReadFromOperationParameter;
                    OperationParameterId = optionsViewModel.OperationParameterKey;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; properties assigned before the failing step
                // keep their new values.
                logger.Error(ex);
            }
        }
        #endregion LocalSourceCommand

        #endregion Commands

        #region ISymbolViewModel

        public void LoadParameters(Dictionary<string, string> parameters)
        {
            try
            {
                bool spec;
                // A missing key throws and lands in the catch below; a present but unparsable
                // value leaves spec false.
                bool.TryParse(parameters["SpecifyIdAtRuntime"], out spec);
                SpecifyAtRuntime = spec;
                
                // When present, ReadFromKvp and KvpKey take precedence over
                // ReadFromOperationParameter and OperationParameterID; SaveParameters writes only
                // the latter two.
                if(parameters.ContainsKey("ReadFromKvp"))
                {
                    bool.TryParse(parameters["ReadFromKvp"], out spec);
                }
                else
                {
                    bool.TryParse(parameters["ReadFromOperationParameter"], out spec);
                }
                ReadFromOperationParameter = spec;

                if (parameters.ContainsKey("KvpKey"))
                {
                    OperationParameterId = parameters["KvpKey"];
                }
                else
                {
                    OperationParameterId = parameters["OperationParameterID"];
                }
                if (!SpecifyAtRuntime && !ReadFromOperationParameter)
                {
                    string waveformIds = parameters["WaveformIds"];
                    // Ids are separated by '|', and entries that are not valid GUIDs are skipped,
                    // so an empty string yields an empty list.
                    var waveformIdList = waveformIds.Split('|').ToList();
                    SelectedWaveformGuids = new List<Guid>();
                    foreach (string strGuid in waveformIdList)
                    {
                        Guid guid;
                        if (Guid.TryParse(strGuid, out guid))
                        {
                            SelectedWaveformGuids.Add(guid);
                        }
                    }
                }
            }
            catch
            {
                // Any missing key resets all four settings to their defaults and discards values
                // parsed before the failure.
                SpecifyAtRuntime = false;
                SelectedWaveformGuids = new List<Guid>();
                ReadFromOperationParameter = false;
                OperationParameterId = "";
            }
        }

        public Dictionary<string, string> SaveParameters()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("SpecifyIdAtRuntime", SpecifyAtRuntime.ToString());

            // Example: ids g1 and g2 give "g1|g2", and an empty list gives "", which
            // LoadParameters reads back as an empty list. In the other modes the WaveformIds key
            // is omitted; LoadParameters reads that key only in fixed-list mode.
            if (!SpecifyAtRuntime && !ReadFromOperationParameter)
            {
                string ids = "";
                foreach(Guid guid in SelectedWaveformGuids)
                {
                    if(ids.Length > 0)
                    {
                        ids += "|";
                    }
                    ids += guid.ToString();
                }
                parameters.Add("WaveformIds", ids);
            }

            parameters.Add("ReadFromOperationParameter", ReadFromOperationParameter.ToString());
            parameters.Add("OperationParameterID", OperationParameterId);

            return parameters;
        }

        #endregion ISymbolViewModel

        #region Logging

        private static Logger logger = LogManager.GetCurrentClassLogger();

        #endregion Logging
    }
}
