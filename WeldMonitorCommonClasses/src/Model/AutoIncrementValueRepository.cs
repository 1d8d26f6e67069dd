/*
 * Reads auto-increment settings from "EnterWaveformProperties" operations and hands out a running
 * counter for each, as maps from display name to value text. AutoIncrementValue holds one
 * counter's settings and its running state. The static repository keeps a single list of them,
 * shared by every caller in the process. FindAutoIncrementValues rebuilds that list from
 * pipe-separated parameter strings, InitializeValues puts each counter at its start and returns
 * those values, and each GetValues call returns the current values and then advances them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using OperationsCommon.Model;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// One counter. Its settings come from a parsed parameter string, and CurrentValue and
    /// CurrentIntervalCount hold its running state, which InitializeValues and GetValues change in
    /// place. The repository sets only DisplayName and the four numeric settings, so its other
    /// properties keep their defaults there.
    /// </summary>
    public class AutoIncrementValue
    {
        public string InterfaceParameterId { get; set; } = "";
        public Guid WaveformGuid { get; set; }

        public Guid PropertyGuid { get; set; }

        public bool AutoIncrement { get; set; } = false;

        /// <summary>
        /// With these defaults, an entry that carries only the flag counts 1, 2, 3 and so on, one
        /// step per GetValues call.
        /// </summary>
        public int StartingValue { get; set; } = 1;

        public int IncrementInterval { get; set; } = 1;

        public int IncrementValue { get; set; } = 1;
        
        public int DisplayOrder { get; set; } = 0;
 
        public int CurrentValue { get; set; } = 0;

        /// <summary>
        /// Counts GetValues calls since the last step. GetValues resets it to 0 when it reaches
        /// IncrementInterval, and InitializeValues resets it too.
        /// </summary>
        public int CurrentIntervalCount { get; set; } = 0;

        private string displayName;
        public string DisplayName
        {
            get
            {
                return displayName;
            }
            set
            {
                displayName = value;
            }
        }

        private string propertyValue = "";
        public string PropertyValue
        {
            get { return propertyValue; }
            set { propertyValue = value; }
        }
                              
        private string udfValueSource = "";
        public string UdfValueSource
        {
            get
            {
                return udfValueSource;
            }
            set
            {
                udfValueSource = value;
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int? restartValue = null;
        /// <summary>
        /// The limit above which the counter goes back to StartingValue. It stays null when the
        /// parameter string has fewer than eight fields.
        /// </summary>
        public int? RestartValue
        {
            get
            {
                return restartValue;
            }
            set
            {
                restartValue = value;
            }
        }
     }

    /// <summary>
    /// Holds one shared, static list. Run FindAutoIncrementValues, then InitializeValues, before
    /// GetValues. Until then CurrentValue is 0.
    /// </summary>
    public static class AutoIncrementValueRepository
    {
        /// <summary>
        /// Static, so every caller shares one set of counters, and each GetValues call from
        /// anywhere moves them all on.
        /// </summary>
        private static List<AutoIncrementValue> autoIncrementValues = new List<AutoIncrementValue>();
        
        /// <summary>
        /// Each key of a matching operation's Parameters is used as the display name, and its value
        /// is the setting string. For example, "x|x|x|true|10|5" gives start 10, step 5, interval 1
        /// and no restart. The operation name must match exactly, including case.
        /// </summary>
        public static void FindAutoIncrementValues(List<OperationDiagramData> operationDiagramSources)
        {
            // Replacing the list drops all running counters. Call InitializeValues afterwards to
            // start them again.
            autoIncrementValues = new List<AutoIncrementValue>();

            foreach(OperationDiagramData opParams in operationDiagramSources)
            {
                if (opParams.OperationName == "EnterWaveformProperties")
                {
                    foreach(string displayKey in opParams.Parameters.Keys)
                    {
                        string propInfo = opParams.Parameters[displayKey];

                        // Fields are pipe-separated: index 3 is the auto-increment flag, then 4
                        // start, 5 step, 6 interval and 7 restart limit. Missing trailing fields
                        // keep the defaults. A field that is present but not numeric becomes 0.
                        string[] propInfoParts = propInfo.Split(new char[] { '|' });

                        // A string with three or fewer fields has no flag, so it is skipped.
                        if(propInfoParts.Length > 3)
                        {
                            bool autoIncrement;

                            // Anything but "true", in any case, leaves the flag false, and the
                            // entry is skipped.
                            bool.TryParse(propInfoParts[3], out autoIncrement);

                            if(autoIncrement)
                            {
                                AutoIncrementValue autoIncrementValue = new AutoIncrementValue();

                                autoIncrementValue.DisplayName = displayKey;

                                if(propInfoParts.Length > 4)
                                {
                                    int startingValue;

                                    int.TryParse(propInfoParts[4], out startingValue);

                                    autoIncrementValue.StartingValue = startingValue;
                                }

                                if (propInfoParts.Length > 5)
                                {
                                    int incrementValue;

                                    int.TryParse(propInfoParts[5], out incrementValue);

                                    autoIncrementValue.IncrementValue = incrementValue;
                                }

                                if (propInfoParts.Length > 6)
                                {
                                    int incrementInterval;

                                    int.TryParse(propInfoParts[6], out incrementInterval);

                                    autoIncrementValue.IncrementInterval = incrementInterval;
                                }

                                if (propInfoParts.Length > 7)
                                {
                                    int restartValue;

                                    int.TryParse(propInfoParts[7], out restartValue);

                                    // A negative number here also turns wrapping off, because
                                    // GetValues wraps only on a positive limit.
                                    autoIncrementValue.RestartValue = restartValue;
                                }

                                autoIncrementValues.Add(autoIncrementValue);
                            }
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Call this after FindAutoIncrementValues and before the first GetValues. It can also be
        /// called again to restart the counters without rescanning. The returned map holds the
        /// starting values, and the next GetValues call returns those same values. With no entries,
        /// it returns an empty map.
        /// </summary>
        public static Dictionary<string, string> InitializeValues()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();

            foreach (var autoIncrementValue in autoIncrementValues)
            {
                autoIncrementValue.CurrentValue = autoIncrementValue.StartingValue;

                autoIncrementValue.CurrentIntervalCount = 0;

                // If two entries share a display name, which can happen across several
                // operations, the last one wins.
                values[autoIncrementValue.DisplayName] = autoIncrementValue.CurrentValue.ToString();
            }

            return values;
        }

        /// <summary>
        /// Every call advances every counter, so reading the values also moves the sequence on. For
        /// example, start 1, step 1 and interval 2 return 1, 1, 2, 2, 3 over five calls. Duplicate
        /// display names still advance separately, even though only the last one shows in the map.
        /// With no entries, it returns an empty map.
        /// </summary>
        public static Dictionary<string, string> GetValues()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();

            foreach (var autoIncrementValue in autoIncrementValues)
            {
                // The value is recorded before advancing, so the first call after InitializeValues
                // returns StartingValue.
                values[autoIncrementValue.DisplayName] = autoIncrementValue.CurrentValue.ToString();

                autoIncrementValue.CurrentIntervalCount++;

                // An interval of 1 or less advances on every call.
                if (autoIncrementValue.CurrentIntervalCount >= autoIncrementValue.IncrementInterval)
                {
                    autoIncrementValue.CurrentIntervalCount = 0;

                    // With a negative step the counter counts down, so a positive limit is never
                    // passed and the counter does not wrap.
                    autoIncrementValue.CurrentValue += autoIncrementValue.IncrementValue;

                    // A null or 0 RestartValue never wraps. Example: start 1, step 2, interval 3
                    // and restart 6 give 1,1,1,3,3,3,5,5,5, then 1 again, because 7 exceeds 6.
                    if (autoIncrementValue.RestartValue > 0)
                    {
                        if (autoIncrementValue.CurrentValue > autoIncrementValue.RestartValue)
                        {
                            // The counter goes back to StartingValue, not to 0. Because the
                            // interval count was already reset, the start value is then returned
                            // for a full interval.
                            autoIncrementValue.CurrentValue = autoIncrementValue.StartingValue;
                        }
                    }
                }
            }

            return values;
        }
    }
}
