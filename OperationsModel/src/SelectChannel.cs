/*
 * Keeps only the upstream waveforms whose ChannelName equals a configured name. SetInputs binds
 * every input, whatever its port, and LoadParameters reads the name from "ChannelId". DoAction
 * copies each matching vector from all providers, in provider order. GetWaveforms runs that on
 * demand and waits for it. GetDataVectorsForVisualEditor repeats the selection over the providers'
 * editor vectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldMonitorCommonClasses.Model;
using DebugLog;

namespace Operations.Model
{
    public class SelectChannel :Operation, IWaveformProvider, IVisualEditorDataVectorProvider
    {
        /// <summary>
        /// Shared output of DoAction and DoActionVisualEditor; whichever ran last sets what both
        /// getters return.
        /// </summary>
        private List<DataVector> DataVectors;
        public List<IWaveformProvider> LIDVP { get; set; }
        public string ChannelName { get; set; }
       
       public override void DoAction()
        {
            try
            {
                DataVectors = new List<DataVector>();
                foreach (var item in LIDVP)
                {
                    foreach (var vector in item.GetWaveforms())
                    {
                        // Exact string equality, so a null ChannelName here matches only vectors
                        // whose ChannelName is also null.
                        if (vector.ChannelName == ChannelName)
                        {
                            DataVectors.Add(vector.Copy());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, and DataVectors keeps the vectors selected before the
                // failure.
                logger.Error(ex);
            }
        }


        public void DoActionVisualEditor()
        {
            try
            {
                DataVectors = new List<DataVector>();

                // Each provider is cast to IVisualEditorDataVectorProvider; a provider without
                // that interface throws InvalidCastException, which is logged.
                foreach (IVisualEditorDataVectorProvider item in LIDVP)
                {
                    foreach (var vector in item.GetDataVectorsForVisualEditor())
                    {
                        // Unlike DoAction, a null ChannelName selects nothing here.
                        if (ChannelName != null && ChannelName == vector.ChannelName)
                        {
                            DataVectors.Add(vector.Copy());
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
        /// Starts the calculation through Action if no CalculationTask exists yet, then blocks
        /// until it completes before returning the selection.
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
            return DataVectors;
        }


        /// <summary>
        /// Recomputes on every call and replaces DataVectors, the field that GetWaveforms also
        /// returns.
        /// </summary>
        public List<DataVector> GetDataVectorsForVisualEditor()
        {
            DoActionVisualEditor();
            return DataVectors;
        }

        /// <summary>
        /// Returns copies of every upstream editor vector, unselected, so the editor can show the
        /// full input. Null providers and null vectors are skipped, and the result is empty when no
        /// providers are bound.
        /// </summary>
        public List<DataVector> GetInputDataVectors()
        {
            List<DataVector> LDV = new List<DataVector>();
            if (LIDVP != null)
            {
                foreach (IVisualEditorDataVectorProvider item in LIDVP)
                {
                    if (item != null)
                    {
                        foreach (var dv in item.GetDataVectorsForVisualEditor())
                        {
                            if (dv != null)
                            {
                                LDV.Add(dv.Copy());
                            }
                        }
                    }
                }
            }
            return LDV;
        }

        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            // Cleared first, so a call with no inputs leaves no providers from an earlier binding.
            LIDVP = null;
            if ( f2.Inputs.Count == 0)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + f2.Inputs.Count.ToString());
            }
            else
            {
                LIDVP = new List<IWaveformProvider>();
                // Every input is bound regardless of its port id, in input order, and that order
                // sets the order of the selected output. First throws if a Guid has no node in
                // fList.
                foreach (var op in f2.Inputs)
                {
                    LIDVP.Add(fList.Where(x => x.OperationGuid == op.OperationGuid).First().Operation as IWaveformProvider);
                }
            }
        }

        public override void SetInputsForVisualEditor(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            LIDVP = null;
            LIDVP = new List<IWaveformProvider>();
            // Same binding as SetInputs but without the input-count check; zero inputs give an
            // empty list.
            foreach (var op in f2.Inputs)
            {
                LIDVP.Add(fList.Where(x => x.OperationGuid == op.OperationGuid).First().Operation as IWaveformProvider);
            }


        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            // The dictionary indexer throws KeyNotFoundException when "ChannelId" is absent, and
            // this method does not catch it.
            ChannelName = parameters["ChannelId"];
        }
    }
}
