/*
 * Picks waveforms out of one or more upstream providers by matching them against selection
 * criteria read from the "Waveforms" parameter, and provides the matches as its own waveforms.
 * Each criteria entry is tried against every vector of every input, and a vector is kept when it
 * satisfies all the fields set in any one entry. DoAction serves the run-time path through
 * GetWaveforms, and DoActionVisualEditor serves the editor path through
 * GetDataVectorsForVisualEditor. Both overwrite the same DataVectors list, so the most recent of
 * them decides what either getter returns. LIDVP and SelectedWaveformProperties must be filled
 * before either runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAcquisitionLayer.Model;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    public class SelectWaveform : Operation, IWaveformProvider, IVisualEditorDataVectorProvider
    {
        /// <summary>
        /// In each entry, an empty Id, a null CreatedWhen, a null ChannelName and a null property
        /// value each mean that field is not checked.
        /// </summary>
        public List<AvailableWaveformProperties> SelectedWaveformProperties;

        public bool SpecifyAtRuntime { get; set; } = false;

        private List<DataVector> DataVectors;

        /// <summary>
        /// Input Operation that provides the Data used in the calculations.
        /// </summary>
        public List<IWaveformProvider> LIDVP { get; set; }

        public String ChannelName { get; set; }

        public override void DoAction()
        {
            try
            {
                // The list is rebuilt on each run. An exception stops the scan but keeps the
                // matches found so far, and it is only logged, with no message raised.
                DataVectors = new List<DataVector>();

                foreach (IWaveformProvider input in LIDVP)
                {
                    List<DataVector> dvList = input.GetWaveforms();

                    foreach (AvailableWaveformProperties wfp in SelectedWaveformProperties)
                    {
                        foreach (DataVector dv in dvList)
                        {
                            // A vector whose non-empty DbGuid is already among the collected
                            // vectors is skipped before any filter runs, so a vector matched by
                            // two entries is added once. Vectors with Guid.Empty are not
                            // deduplicated.
                            if (dv.DbGuid != Guid.Empty && DataVectors.FirstOrDefault(x => x.DbGuid == dv.DbGuid) != null) { continue; }

                            if (String.IsNullOrEmpty(wfp.Id) == false && wfp.Id != dv.Id) { continue; }

                            // A CreatedWhen that is set must equal the vector's value exactly.
                            if (wfp.CreatedWhen != null && wfp.CreatedWhen != dv.CreatedWhen) { continue; }

                            if (wfp.ChannelName != null && wfp.ChannelName != dv.ChannelName) { continue; }

                            bool skipWaveform = false;

                            if (wfp.UserDefinedProperties != null)
                            {
                                // A null required value is ignored. One failed property rejects
                                // the vector for this entry only, so a later entry may still match
                                // it.
                                foreach (WaveformPropertyValue wpv in wfp.UserDefinedProperties)
                                {
                                    if (wpv.PropertyValue == null) { continue; }
                                    WaveformPropertyValue wpv2 = dv.UserDefinedProperties.FirstOrDefault(x => x.DisplayName == wpv.DisplayName); //find the matching property in the DataVector.
                                    if (wpv2 == null && string.IsNullOrEmpty(wpv.PropertyValue)) { continue; } //the DataVector doesn't have it and the waveform window doesn't either, assume it matches.
                                    if (wpv2 == null || wpv2.PropertyValue != wpv.PropertyValue) //the DataVector doesn't have the required property or the value doesn't match.
                                    {
                                        skipWaveform = true;
                                        break;
                                    }
                                }
                            }
                            if (skipWaveform) { continue; }

                            DataVectors.Add(dv.CopyForVisualEditor());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        public void DoActionVisualEditor()
        {
            try
            {
                DataVectors = new List<DataVector>();

                // The foreach casts each LIDVP element to IVisualEditorDataVectorProvider. An
                // input that does not implement it throws InvalidCastException, which ends the
                // scan in the handler.
                foreach (IVisualEditorDataVectorProvider input in LIDVP)
                {
                    List<DataVector> dvList = input.GetDataVectorsForVisualEditor();

                    foreach (AvailableWaveformProperties wfp in SelectedWaveformProperties)
                    {
                        foreach (DataVector dv in dvList)
                        {
                            // This path checks only Id, ChannelName and user-defined properties;
                            // CreatedWhen is not compared.
                            if (String.IsNullOrEmpty(wfp.Id) == false && wfp.Id != dv.Id) { continue; }

                            if (wfp.ChannelName != null && wfp.ChannelName != dv.ChannelName) { continue; }

                            bool skipWaveform = false;

                            if (wfp.UserDefinedProperties != null)
                            {
                                foreach (WaveformPropertyValue wpv in wfp.UserDefinedProperties)
                                {
                                    if (wpv.PropertyValue == null) { continue; }
                                    WaveformPropertyValue wpv2 = dv.UserDefinedProperties.FirstOrDefault(x => x.DisplayName == wpv.DisplayName); //find the matching property in the DataVector.
                                    if (wpv2 == null && string.IsNullOrEmpty(wpv.PropertyValue)) { continue; } //the DataVector doesn't have it and the waveform window doesn't either, assume it matches.
                                    if (wpv2 == null || wpv2.PropertyValue != wpv.PropertyValue) //the DataVector doesn't have the required property or the value doesn't match.
                                    {
                                        skipWaveform = true;
                                        break;
                                    }
                                }
                            }
                            if (skipWaveform) { continue; }

                            // Here duplicates are checked after the filters and by any DbGuid,
                            // including Guid.Empty, so at most one vector with an empty DbGuid is
                            // kept.
                            if (this.DataVectors.Exists(dv1 => dv1.DbGuid == dv.DbGuid) == false)
                            {
                                DataVectors.Add(dv.CopyForVisualEditor());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Blocks on CalculationTask the first time, then returns the DataVectors list itself,
        /// which the editor path may since have rebuilt.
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

        /// <summary>
        /// Reruns the editor filter on every call and replaces DataVectors; there is no HasRun
        /// check.
        /// </summary>
        public List<DataVector> GetDataVectorsForVisualEditor()
        {
            DoActionVisualEditor();

            return DataVectors;
        }

        /// <summary>
        /// Gathers every editor vector from all non-null inputs into a new list on each call,
        /// without applying any criteria.
        /// </summary>
        public List<DataVector> GetInputDataVectors()
        {
            List<DataVector> InputDataVectors = new List<DataVector> { };

            if (LIDVP != null)
            {
                foreach (IVisualEditorDataVectorProvider input in LIDVP)
                {
                    if (input != null)
                    {
                        foreach (DataVector dataVector in input.GetDataVectorsForVisualEditor())
                        {
                            InputDataVectors.Add(dataVector.CopyForVisualEditor());
                        }
                    }
                }
            }

            return InputDataVectors;
        }

        public override void SetInputs(ExecutableOperationData operationData, List<ExecutableOperationData> operationDataList)
        {
            // LIDVP is cleared first, so with no inputs it stays null. A later DoAction then
            // throws inside its handler and leaves DataVectors empty.
            LIDVP = null;

            if (operationData.Inputs.Count == 0)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + operationData.Inputs.Count.ToString());
            }
            else
            {
                LIDVP = new List<IWaveformProvider>();

                // Get the input operation (data) from the operation port data.
                foreach (OperationPort operationPort in operationData.Inputs)
                {
                    Guid guidData = operationPort.OperationGuid;

                    // One provider is added per input port, in port order. First throws when a
                    // Guid has no operation in the list, and an operation that is not an
                    // IWaveformProvider is added as null.
                    LIDVP.Add(operationDataList.Where(x => x.OperationGuid == guidData).First().Operation as IWaveformProvider);
                }
            }
        }

        /// <summary>
        /// No input count is checked here; zero inputs give an empty LIDVP and an empty editor
        /// result.
        /// </summary>
        public override void SetInputsForVisualEditor(ExecutableOperationData operationData, List<ExecutableOperationData> operationDataList)
        {
            LIDVP = null;
            LIDVP = new List<IWaveformProvider>();

            // Get the input operation (data) from the operation port data.
            foreach (OperationPort operationPort in operationData.Inputs)
            {
                Guid guidData = operationPort.OperationGuid;

                LIDVP.Add(operationDataList.Where(x => x.OperationGuid == guidData).First().Operation as IWaveformProvider);
            }
        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            bool specifyAtRuntime = false;
            // SpecifyAtRuntime must be present or the indexer throws. Waveforms is optional;
            // without it, SelectedWaveformProperties keeps its earlier value.
            Boolean.TryParse(parameters["SpecifyAtRuntime"], out specifyAtRuntime);
            SpecifyAtRuntime = specifyAtRuntime;

            if (parameters.ContainsKey("Waveforms"))
            {
                string value = parameters["Waveforms"];

                // The format is records separated by ';', and each record has fields separated by
                // '|': Id|CreatedWhen|ChannelName, then name|value pairs. An empty record is
                // skipped; any other record with fewer than three fields throws.
                string[] pairs = value.Split(';');

                if (pairs.Length != 0)
                {
                    SelectedWaveformProperties = new List<AvailableWaveformProperties>();
                    for (int index = 0; index < pairs.Length; index++)
                    {
                        if (String.IsNullOrEmpty(pairs[index])) { continue; }
                        AvailableWaveformProperties awp = new AvailableWaveformProperties();
                        // Example: the record "A1||Current|Shift|Night" gives Id A1, no
                        // CreatedWhen, ChannelName Current and one property Shift with value
                        // Night. A trailing name with no value throws IndexOutOfRangeException.
                        string[] subPairs = pairs[index].Split('|');
                        awp.Id = subPairs[0];

                        if (!String.IsNullOrEmpty(subPairs[1]))
                        {
                            DateTime dt;
                            // A date that fails to parse leaves DateTime.MinValue, which then
                            // becomes a real filter value.
                            DateTime.TryParse(subPairs[1], out dt);
                            awp.CreatedWhen = dt;
                        }
                        else { awp.CreatedWhen = null; }

                        // An empty third field stores an empty ChannelName, not null, so this
                        // entry matches only vectors whose ChannelName is also empty.
                        awp.ChannelName = subPairs[2];

                        if (subPairs.Length > 3)
                        {
                            awp.UserDefinedProperties = new List<WaveformPropertyValue>();
                            for (int index2 = 3; index2 < subPairs.Length; index2 += 2)
                            {
                                WaveformPropertyValue wpv = new WaveformPropertyValue();
                                wpv.DisplayName = subPairs[index2];
                                wpv.PropertyValue = subPairs[index2 + 1];
                                awp.UserDefinedProperties.Add(wpv);
                            }
                        }

                        SelectedWaveformProperties.Add(awp);
                    }
                }
            }
        }
    }
}
