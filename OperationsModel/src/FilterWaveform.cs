/*
 * Filters every waveform from one or more upstream providers with a bidirectional filter at a
 * configurable bandwidth. SetInputs collects the providers wired to port 0 and LoadParameters
 * reads the bandwidth. DoAction copies each usable input and writes the filtered samples into that
 * copy, working in parallel. GetWaveforms runs the calculation on demand and waits for it. A
 * separate visual-editor path, used through SetInputsForVisualEditor and
 * GetDataVectorsForVisualEditor, copies the upstream editor vectors without filtering them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldMonitorCommonClasses.Model;
using System.Windows;
using System.Threading.Tasks;

namespace Operations.Model
{
    public class FilterWaveform :Operation, IWaveformProvider, IVisualEditorDataVectorProvider
    {
        /// <summary>
        /// Upstream providers, set by SetInputs or SetInputsForVisualEditor; null after SetInputs
        /// finds no inputs.
        /// </summary>
        private List<IWaveformProvider> LIDVP;
        private List<DataVector> filteredDataVectors;
        private List<DataVector> inputDataVectors;
        /// <summary>
        /// Default of 100000, passed to FilterBiDir together with each vector's sample rate;
        /// LoadParameters replaces it from "Bandwidth".
        /// </summary>
        public double BandWidth { get; set; } = 100000;
        public override void DoAction()
        {
            try
            {
                inputDataVectors = new List<DataVector>();
                filteredDataVectors = new List<DataVector>();
                // inputDataVectors and filteredDataVectors are matched by index: each input that
                // is kept is added with its copy, so input [i1] pairs with copy [i1].
                foreach (var item in LIDVP)
                {
                    foreach (var dataVector in item.GetWaveforms())
                    {
                        // Null vectors and vectors without data are skipped, so the output can
                        // hold fewer vectors than the providers returned.
                        if (dataVector != null && dataVector.Data != null)
                        {
                            inputDataVectors.Add(dataVector);
                            DataVector newDataVector = dataVector.CopyForVisualEditor();

                            filteredDataVectors.Add(newDataVector);
                        }
                    }
                }
                // A single filter instance is shared by all parallel iterations.
                WeldMonitorCommonClasses.Model.Filter TheFilter = new Filter();
                Parallel.For(0, filteredDataVectors.Count, i1 => {
                    // The input's DataRateHz is converted to an int for FilterBiDir, which reads
                    // the input samples and writes the result into the copy's Data.
                    int i4 = Convert.ToInt32(inputDataVectors[i1].DataRateHz);
                    TheFilter.FilterBiDir(inputDataVectors[i1].Data, filteredDataVectors[i1].Data, BandWidth, i4);
                });

            }
            catch (Exception ex)
            {
                logger.Error(ex);
                // Failures are logged and also reported through ProcessMessage. The output list
                // keeps the vectors added before the failure.
                ProcessMessage("Error from " + GetType().Name + ".  Error filtering waveform data.");
            }
        }

        /// <summary>
        /// Builds editor copies of every upstream editor vector with no filtering and no null
        /// checks. Each provider is cast to IVisualEditorDataVectorProvider, so a provider without
        /// that interface throws InvalidCastException, which is only logged.
        /// </summary>
        public void DoActionVisualEditor()
        {
            try
            {
                filteredDataVectors = new List<DataVector>();
                foreach (IVisualEditorDataVectorProvider item in LIDVP)
                {
                    foreach (var dataVector in item.GetDataVectorsForVisualEditor())
                    {
                        DataVector newDataVector = dataVector.CopyForVisualEditor();

                        filteredDataVectors.Add(newDataVector);
                    }
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Starts the calculation through Action if no CalculationTask exists yet, then blocks
        /// until it completes before returning the filtered list.
        /// </summary>
        public List<DataVector> GetWaveforms()
        {
            if (!HasRun)
            {
                if (CalculationTask == null)
                {
                    Action();
                }
                CalculationTask.Wait();
            }
            return filteredDataVectors;
        }

        /// <summary>
        /// Recomputes on every call and replaces filteredDataVectors, the same field that
        /// GetWaveforms returns.
        /// </summary>
        public List<DataVector> GetDataVectorsForVisualEditor()
        {
            DoActionVisualEditor();
            return filteredDataVectors;
        }

        /// <summary>
        /// Returns plain copies of the upstream editor vectors, unfiltered, and an empty list when
        /// no providers are bound.
        /// </summary>
        public List<DataVector> GetInputDataVectors()
        {
            List<DataVector> LDV = new List<DataVector>();
            if (LIDVP != null)
            {
                foreach (IVisualEditorDataVectorProvider item in LIDVP)
                {
                    foreach (var dv in item.GetDataVectorsForVisualEditor())
                    {
                        LDV.Add(dv.Copy());
                    }
                }
            }
            return LDV;
        }

        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            // Cleared first, so a call with no inputs leaves no providers from an earlier binding.
            LIDVP = null;
            if (f2.Inputs.Count <= 0)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + f2.Inputs.Count.ToString());
            }
            else
            {
                LIDVP = new List<IWaveformProvider>();
                for (var i1 = 0; i1 < f2.Inputs.Count; i1++)
                {
                

                    // Only inputs on port 0 are bound; other ports are ignored. First throws
                    // InvalidOperationException if no node in fList has the referenced Guid.
                    if (f2.Inputs[i1].OperationPortId == 0)
                    {
                        LIDVP.Add(fList.Where(x => x.OperationGuid == f2.Inputs[i1].OperationGuid).First().Operation as IWaveformProvider);
                    }
                }
            }
        }

        /// <summary>
        /// Same binding as SetInputs but without the input-count check. Zero inputs give an empty
        /// provider list rather than null.
        /// </summary>
        public override void SetInputsForVisualEditor(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            LIDVP = new List<IWaveformProvider>();
            for (var i1 = 0; i1 < f2.Inputs.Count; i1++)
            {


                if (f2.Inputs[i1].OperationPortId == 0)
                {
                    LIDVP.Add(fList.Where(x => x.OperationGuid == f2.Inputs[i1].OperationGuid).First().Operation as IWaveformProvider);
                }
            }
        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            if (parameters.ContainsKey("Bandwidth"))
            {
                BandWidth = Convert.ToDouble(parameters["Bandwidth"]);
            }
            else
            {
                ProcessMessage("Error from " + GetType().Name + ".  Parameter \"Bandwidth\" does not exist.");
            }
        }
    }
}
