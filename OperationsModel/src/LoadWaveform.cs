/*
 * Loads stored waveforms from the database as an operation step and hands them to later steps or
 * to the visual editor. The waveform ids come from one of three places chosen by LoadParameters: a
 * selection dialog shown when the step runs, a single id read from the shared OperationParameters
 * dictionary, or a fixed GUID list parsed from the WaveformIds parameter. DoAction fills the
 * private DataVectors list, and GetWaveforms runs the step on first demand and waits for it, so
 * downstream steps pull data lazily. The visual editor path reloads from the stored GUID list
 * without any dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldMonitorCommonClasses.Model;
using System.Windows;
using WeldMonitorCommonClasses.Views;
using WeldMonitorCommonClasses.ViewModel;
using WeldMonitorCommonClasses.Model.DataAccess;

namespace Operations.Model
{
    public class LoadWaveform : Operation, IWaveformProvider, IVisualEditorDataVectorProvider
    {
        /// <summary>
        /// Result of the last load; a new list replaces it at the start of each load, so a caller
        /// still holding the old list keeps the old data.
        /// </summary>
        private List<DataVector> DataVectors;

        /// <summary>
        /// GUIDs to load when not reading from an operation parameter; filled either by
        /// LoadParameters or by the runtime dialog.
        /// </summary>
        public List<Guid> SelectedWaveformGuids { get; set; }

        public bool SpecifyIdAtRuntime { get; set; } = true;
        /// <summary>
        /// When true, only the single id at OperationParameters[OperationParameterId] is loaded and
        /// the GUID list is ignored, even if GUIDs were just picked in the dialog.
        /// </summary>
        public bool ReadFromOperationParameter{get;set;} = false;
        public string OperationParameterId { get; set; } = "";

        /// <summary>
        /// Must be set before DoAction when ReadFromOperationParameter is true; the lookup throws
        /// if the key is absent, and that error is only logged.
        /// </summary>
        public Dictionary<string, string> OperationParameters { get; set; }

        public override void DoAction()
        {
            try
            {
                if (SpecifyIdAtRuntime)
                {
                    // Dispatcher.Invoke blocks until the dialog closes, so the selected GUIDs are
                    // in place before the load below reads them.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            // Cleared before the dialog, so a cancel or an error inside the dialog
                            // leaves an empty list and nothing is loaded.
                            SelectedWaveformGuids = new List<Guid>();
                            WaveformSelectorDialog wsd = new WaveformSelectorDialog();
                            WaveformSelectorDialogViewModel vm = wsd.DataContext as WaveformSelectorDialogViewModel;
                            vm.Title = "Load Waveforms";
                            vm.InitializeWaveforms(null);
                            wsd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            wsd.Owner = Application.Current.MainWindow;
                            wsd.ShowDialog();
                            if (vm.Canceled == false)
                            {
                                foreach (DataVector dv in vm.SelectedWaveforms)
                                {
                                    SelectedWaveformGuids.Add(dv.DbGuid);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            logger.Error(e);
                        }
                    });
                }

                DataVectors = new List<DataVector>();
                DataAccessor da = new DataAccessor();
                if (ReadFromOperationParameter)
                {
                    string waveformIdString = OperationParameters[OperationParameterId];
                    DataVector dv = da.LoadWaveform(waveformIdString);
                    DataVectors.Add(dv);
                }
                else
                {
                    foreach (Guid wf in SelectedWaveformGuids)
                    {
                        DataVector dv = da.LoadWaveform(wf);
                        DataVectors.Add(dv);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are only logged, and DataVectors keeps whatever was loaded before the
                // failure, so a partial list can be returned.
                logger.Error(e);
            }
        }

        /// <summary>
        /// Uses SelectedWaveformGuids alone, with no dialog and no operation-parameter lookup, so
        /// the GUID list must already be set by LoadParameters or an earlier run.
        /// </summary>
        public void DoActionVisualEditor()
        {
            try
            {
                DataVectors = new List<DataVector>();
                DataAccessor da = new DataAccessor();
                foreach (Guid wf in SelectedWaveformGuids)
                {
                    DataVector dv = da.LoadWaveform(wf);
                    DataVectors.Add(dv);
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Runs the step on the first call when no task exists yet, then blocks on CalculationTask;
        /// once HasRun is true it returns the cached list without reloading.
        /// </summary>
        public List<DataVector> GetWaveforms()
        {
            if (HasRun == false)
            {
                if (CalculationTask == null)
                {
                    Action();
                }
                CalculationTask.Wait();
            }
            return DataVectors;
        }

        public List<DataVector> GetDataVectorsForVisualEditor()
        {
            // Reloads on every call, unlike GetWaveforms, so the editor sees the current database
            // contents.
            DoActionVisualEditor();
            return DataVectors;
        }

        /// <summary>
        /// This step is a source and takes no inputs, so the graph wiring is ignored.
        /// </summary>
        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {

        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            // If the key is missing, the default of true stays and the dialog will be shown; a
            // value that does not parse becomes false.
            if (parameters.ContainsKey("SpecifyIdAtRuntime"))
            {
                Boolean SpecifyIdAtRuntimeB;
                Boolean.TryParse(parameters["SpecifyIdAtRuntime"], out SpecifyIdAtRuntimeB);
                SpecifyIdAtRuntime = SpecifyIdAtRuntimeB;
            }
            else
            {
                ProcessMessage("Error from " + GetType().Name + ".  Parameter \"SpecifyIdAtRuntime\" not specified.");
            }

            bool ro;
            // ReadFromKvp takes priority over ReadFromOperationParameter; one of the two keys must
            // exist or the indexer throws.
            if (parameters.ContainsKey("ReadFromKvp"))
            {
                Boolean.TryParse(parameters["ReadFromKvp"], out ro);
            }
            else
            {
                Boolean.TryParse(parameters["ReadFromOperationParameter"], out ro);
            }
            ReadFromOperationParameter = ro;

            // KvpKey likewise takes priority over OperationParameterID, and one of them is
            // required.
            if (parameters.Keys.Contains("KvpKey"))
            {
                OperationParameterId = parameters["KvpKey"];
            }
            else
            {
                OperationParameterId = parameters["OperationParameterID"];
            }

            // A fixed GUID list is read only when neither the dialog nor the operation parameter
            // supplies the id.
            if (SpecifyIdAtRuntime == false && ReadFromOperationParameter == false)
            {
                if (parameters.ContainsKey("WaveformIds"))
                {
                    string wfs = parameters["WaveformIds"];
                    // Entries are separated by '|' and pieces that are not valid GUIDs are
                    // skipped, so two valid GUIDs plus one malformed piece give a list of two.
                    List<string> guidStrings = wfs.Split('|').ToList();
                    SelectedWaveformGuids = new List<Guid>();
                    foreach (string s in guidStrings)
                    {
                        Guid dbGuid;
                        if (Guid.TryParse(s, out dbGuid))
                        {
                            SelectedWaveformGuids.Add(dbGuid);
                        }
                    }
                }
                else
                {
                    ProcessMessage("Error from " + GetType().Name + ".  Parameter \"WaveformIds\" not specified.");
                }
            }
            return;
        }
    }
}
