/*
 * Supplies values for user-defined waveform properties. The constructor builds one
 * WaveformPropertyValue per definition from DataAccessor, and LoadParameters lets each entry load
 * its settings from the parameter keyed by its display name. DoAction fills PropertyValue from
 * WaveformPropertyInfo for entries whose UdfValueSource names one of three sources.
 * GetWaveformProperties runs the operation on first request and returns that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.Model.DataAccess;

namespace Operations.Model
{
    class WaveformProperties : Operation, IWaveformPropertyProvider
    {
        public Dictionary<string, string> OperationParameters { get; set; }
        public Dictionary<string, string> WaveformPropertyInfo { get; set; }
        public List<WaveformPropertyValue> WaveformPropertyValues;
        public WaveformProperties()
        {
            // The property definitions are queried anew for every instance.
            LoadWaveformProperties();
        }
        public void LoadWaveformProperties()
        {
            WaveformPropertyValues = new List<WaveformPropertyValue>();
            DataAccessor DA = new DataAccessor();
            List<WaveformProperty> WPList = DA.GetWaveformPropertyDefinitions();
            foreach (WaveformProperty wp in WPList)
            {
                WaveformPropertyValue wpv = new WaveformPropertyValue();
                // Only the Guid, display order and display name come from the definition; the
                // value source and value are set later by LoadParameters and DoAction.
                wpv.PropertyGuid = wp.DbGuid;
                wpv.DisplayOrder = wp.DisplayOrder;
                wpv.DisplayName = wp.DisplayName;
                WaveformPropertyValues.Add(wpv);
            }
        }
        public override void DoAction()
        {
            try
            {
                foreach (WaveformPropertyValue wpv in WaveformPropertyValues)
                {
                    // Lookups use the display name as the key; a missing key throws
                    // KeyNotFoundException, which is caught below, leaving the remaining entries
                    // unfilled. Entries with any other UdfValueSource keep their current value.
                    if (wpv.UdfValueSource == "Use specified value")
                    {
                        wpv.PropertyValue = WaveformPropertyInfo[wpv.DisplayName];
                    }
                    if (wpv.UdfValueSource == "Use operation parameter")
                    {
                        wpv.PropertyValue = WaveformPropertyInfo[wpv.DisplayName];
                    }
                    else if (wpv.UdfValueSource == "Enter at runtime")
                    {
                        wpv.PropertyValue = WaveformPropertyInfo[wpv.DisplayName];
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }
        public List<WaveformPropertyValue> GetWaveformProperties()
        {
            if (!HasRun)
            {
                if (CalculationTask == null)
                {
                    Action();
                }
                CalculationTask.Wait();
            }
            return WaveformPropertyValues;
        }
        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
        }
        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            try
            {
                foreach (WaveformPropertyValue wpv in WaveformPropertyValues)
                {
                    // Properties with no matching key keep the state built from their definition.
                    if (parameters.Keys.Contains(wpv.DisplayName))
                    {
                        string s = parameters[wpv.DisplayName];
                        wpv.LoadFromParameterList(parameters[wpv.DisplayName]);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception stops the loop, and entries processed before it keep their loaded
                // settings.
                logger.Error(e);
            }
        }
    }
}
