/*
 * Keeps the user-defined waveform properties of each EnterWaveformProperties operation in static
 * state and produces their values on each call. FindWaveformPropertyOperations rebuilds that state
 * from an operation list and, on the UI thread, shows one modal dialog for properties asked for at
 * start. GetValues returns a name-to-value map per operation guid; it advances auto-increment
 * counters and prompts in a second dialog for properties entered at runtime. Values taken from
 * operation parameters are read from the static OperationParameters lookup. Until operations are
 * loaded, GetValues returns an empty map.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using OperationsCommon.Model;
using WeldMonitorCommonClasses.ViewModel;
using WeldMonitorCommonClasses.Views;

namespace WeldMonitorCommonClasses.Model
{
    public static class WaveformPropertyRepository
    {
        /// <summary>
        /// Operation guid, Properties
        /// </summary>
        static List<OperationData> OperationInfo = new List<OperationData>();
        /// <summary>
        /// Properties to ask for in the start-up dialog; rebuilt on each load.
        /// </summary>
        static List<WaveformPropertyValue> RunTimeWpvs;
        public static void FindWaveformPropertyOperations(List<OperationDiagramData> ol)
        {
            // Replacing both lists drops every counter and first-call flag from an earlier load,
            // so auto-increment values start over.
            OperationInfo = new List<OperationData>();
            RunTimeWpvs = new List<WaveformPropertyValue>();
            // Only operations named EnterWaveformProperties are kept. Each parameter key of such
            // an operation becomes one property, with the key as its display name.
            foreach (OperationDiagramData odd in ol)
            {
                if (odd.OperationName == "EnterWaveformProperties")
                {
                    OperationData opd = new OperationData();
                    opd.OperationGuid = odd.OperationGuid;
                    opd.Properties = new List<CalculatedWaveformPropertyValue>();
                    foreach (var p in odd.Parameters.Keys)
                    {
                        WaveformPropertyValue wpv = new WaveformPropertyValue()
                                                                   { DisplayName = p };
                        var value = odd.Parameters[p];
                        // A value without a '|' is not passed to LoadFromParameterList, so that
                        // property keeps its name and the defaults of WaveformPropertyValue.
                        if (value.Contains("|"))
                        {
                            wpv.LoadFromParameterList(value);
                        }

                        // A property is asked for at start in either of two cases: it is entered
                        // once and not taken from an operation parameter, or it is entered at
                        // runtime and either auto-increments or is entered once. For example, an
                        // enter-at-runtime, auto-increment property is asked here, and its entered
                        // number becomes the seed GetValues returns first.
                        if ((wpv.IsEnterOnceAtStartChecked && wpv.UdfValueSource != "Use operation parameter")
                            || (wpv.UdfValueSource == "Enter at runtime" && wpv.AutoIncrement)
                            || (wpv.UdfValueSource == "Enter at runtime" && wpv.IsEnterOnceAtStartChecked))
                        {
                            RunTimeWpvs.Add(wpv);
                        }
                        CalculatedWaveformPropertyValue cv = new CalculatedWaveformPropertyValue()
                                                                 { Wpv = wpv };
                        opd.Properties.Add(cv);
                    }
                    OperationInfo.Add(opd);
                }
            }
            
            // Dispatcher.Invoke runs the dialog on the UI thread and blocks the caller until the
            // modal dialog closes, so the entered values are stored before this method returns.
            if (RunTimeWpvs.Count > 0)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    var dialog = new WaveformPropertiesDialog();
                    var dlgvm = dialog.DataContext as WaveformPropertiesDialogViewModel;
                    dlgvm.WaveformPropertyValues = new ObservableCollection<WaveformPropertyValue>(RunTimeWpvs);
                    dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    dialog.Owner = System.Windows.Application.Current.MainWindow;
                    dialog.ShowDialog();

                    // loop through user input values
                    for (int i = 0; i < dlgvm.WaveformPropertyValues.Count; i++)
                    {
                        // Matches by display name across all operations, so display names are
                        // expected to be unique and to include every dialog entry.
                        var theProp = OperationInfo.SelectMany(o => o.Properties).FirstOrDefault(x => x.Wpv.DisplayName == dlgvm.WaveformPropertyValues[i].DisplayName);
                        theProp.Wpv.PropertyValue = dlgvm.WaveformPropertyValues[i].PropertyValue;
                        // Text that does not parse as an integer sets both the current and
                        // starting value to 0.
                        int.TryParse(dlgvm.WaveformPropertyValues[i].PropertyValue, out int value);
                        theProp.CurrentValue = theProp.StartingValue = value;
                        // Marks the property as already asked, so GetValues will not prompt for it
                        // again on its first call. An auto-increment one stays unmarked, so its
                        // first call returns the entered value as the seed.
                        if (theProp.Wpv.IsEnterOnceAtStartChecked && !theProp.Wpv.AutoIncrement)
                            theProp.InvokedFirstTime = true;
                    }
                });
            }
        }
        /// <summary>
        /// Returns a dictionary of Display names and values
        /// </summary>
        /// <returns></returns>
        public static Dictionary<Guid, Dictionary<string, string>> GetValues()
        {
            // Each call is one step. Each loaded operation gets a map keyed by display name, and a
            // property whose value source is none of the three known strings gets no entry.
            Dictionary<Guid, Dictionary<string, string>> returnDictionary = new Dictionary<Guid, Dictionary<string, string>>();
            // Properties that need a prompt on this call; they are asked together in one dialog
            // after every map is built.
            List<CalculatedWaveformPropertyValue> RunTimeCwpv = new List<CalculatedWaveformPropertyValue>();
            foreach (var od in OperationInfo)
            {
                Dictionary<string, string> returnValue = new Dictionary<string, string>();
                foreach (CalculatedWaveformPropertyValue cv in od.Properties)
                {
                    // Example for auto-increment with starting value 10, IncrementValue 1,
                    // IncrementIntervalValue 2, Restart on and RestartIntervalValue 4: calls
                    // return 10, 10, 11 and 11. On the fifth call the value steps to 12, the
                    // restart count reaches 4, and 10 is returned.
                    if (cv.Wpv.AutoIncrement)
                    {
                        if (cv.Wpv.UdfValueSource == "Use specified value")
                        {
                            // The first call returns the stored text unchanged and seeds the
                            // counter from it; later calls return the counter as a number.
                            if (!cv.InvokedFirstTime)
                            {
                                returnValue.Add(cv.Wpv.DisplayName, cv.Wpv.PropertyValue);
                                cv.InvokedFirstTime = true;
                                int.TryParse(cv.Wpv.PropertyValue, out int i);
                                cv.CurrentValue = cv.StartingValue = i;
                                cv.CurrentIntervalCount = 0;
                            }
                            else
                            {
                                // Both counts advance on each call after the first. The value
                                // moves by IncrementValue once CurrentIntervalCount reaches
                                // IncrementIntervalValue, and the restart test is made only at
                                // those steps. An interval of 0 or 1 increments on every call.
                                cv.CurrentIntervalCount++;
                                cv.RestartIntervalCount++;
                                // increment values
                                if (cv.CurrentIntervalCount >= cv.Wpv.IncrementIntervalValue)
                                {
                                    cv.CurrentIntervalCount = 0;
                                    cv.CurrentValue += cv.Wpv.IncrementValue;
                                    // if restart count reached, restart.
                                    if (cv.Wpv.Restart)
                                    {
                                        if(cv.RestartIntervalCount >= cv.Wpv.RestartIntervalValue)
                                        {
                                            cv.RestartIntervalCount = 0;
                                            cv.CurrentValue = cv.StartingValue;
                                        }
                                    }
                                }
                                returnValue.Add(cv.Wpv.DisplayName, cv.CurrentValue.ToString());
                            }
                        }
                        else if (cv.Wpv.UdfValueSource == "Use operation parameter")
                        {
                            // On the first call the operation parameter supplies the seed.
                            // OperationParameters must be set and must hold OperationParameterId,
                            // because the indexer throws otherwise; later calls never read it
                            // again.
                            if (!cv.InvokedFirstTime)
                            {
                                cv.Wpv.PropertyValue = OperationParameters[cv.Wpv.OperationParameterId];
                                returnValue.Add(cv.Wpv.DisplayName, cv.Wpv.PropertyValue);
                                cv.InvokedFirstTime = true;
                                int.TryParse(cv.Wpv.PropertyValue, out int i);
                                cv.CurrentValue = cv.StartingValue = i;
                                cv.CurrentIntervalCount = 0;
                            }
                            else
                            {
                                cv.CurrentIntervalCount++;
                                cv.RestartIntervalCount++;
                                // increment values
                                if (cv.CurrentIntervalCount >= cv.Wpv.IncrementIntervalValue)
                                {
                                    cv.CurrentIntervalCount = 0;
                                    cv.CurrentValue += cv.Wpv.IncrementValue;
                                    // if restart count reached, restart.
                                    if (cv.Wpv.Restart)
                                    {
                                        if (cv.RestartIntervalCount >= cv.Wpv.RestartIntervalValue)
                                        {
                                            cv.RestartIntervalCount = 0;
                                            // restart from the original value, not the parameter
                                            cv.CurrentValue = cv.StartingValue;
                                        }
                                    }
                                }
                                returnValue.Add(cv.Wpv.DisplayName, cv.CurrentValue.ToString());
                            }
                        }
                        else if (cv.Wpv.UdfValueSource == "Enter at runtime")
                        {
                            if (!cv.InvokedFirstTime)
                            {
                                // The value entered in the start-up dialog is the seed.
                                cv.InvokedFirstTime = true;
                                returnValue.Add(cv.Wpv.DisplayName, cv.Wpv.PropertyValue);
                                // If the entered text is not an integer, counting starts from 0,
                                // while the text itself is still returned this first time.
                                int.TryParse(cv.Wpv.PropertyValue, out int i);
                                cv.CurrentValue = cv.StartingValue = i;
                                cv.CurrentIntervalCount = 0;
                            }
                            else
                            {
                                cv.CurrentIntervalCount++;
                                cv.RestartIntervalCount++;
                                // increment values
                                if (cv.CurrentIntervalCount >= cv.Wpv.IncrementIntervalValue)
                                {
                                    cv.CurrentIntervalCount = 0;
                                    cv.CurrentValue += cv.Wpv.IncrementValue;
                                    // if restart count reached, restart.
                                    if (cv.Wpv.Restart)
                                    {
                                        if (cv.RestartIntervalCount >= cv.Wpv.RestartIntervalValue)
                                        {
                                            cv.RestartIntervalCount = 0;
                                            cv.CurrentValue = cv.StartingValue;
                                        }
                                    }
                                }
                                returnValue.Add(cv.Wpv.DisplayName, cv.CurrentValue.ToString());
                            }
                        }
                    }
                    else
                    {
                        // Without auto-increment, a specified value is returned as stored on every
                        // call.
                        if (cv.Wpv.UdfValueSource == "Use specified value")
                        {
                            returnValue.Add(cv.Wpv.DisplayName, cv.Wpv.PropertyValue);
                        }
                        else if (cv.Wpv.UdfValueSource == "Use operation parameter")
                        {
                            // An entered-once property reads the parameter on the first call only
                            // and returns the cached text afterwards. Otherwise the parameter is
                            // read on each call, and a missing key or an unset lookup leaves the
                            // previous text in place.
                            if (cv.Wpv.IsEnterOnceAtStartChecked)
                            {
                                if (!cv.InvokedFirstTime)
                                {
                                    cv.Wpv.PropertyValue = OperationParameters[cv.Wpv.OperationParameterId];
                                    cv.InvokedFirstTime = true;
                                }
                            }
                            else
                            {
                                try
                                {
                                    cv.Wpv.PropertyValue = OperationParameters[cv.Wpv.OperationParameterId];
                                }
                                catch { }
                            }
                            returnValue.Add(cv.Wpv.DisplayName, cv.Wpv.PropertyValue);
                        }
                        else if (cv.Wpv.UdfValueSource == "Enter at runtime")
                        {
                            // If the start-up dialog already marked this property, no prompt is
                            // added; otherwise it is prompted once, on this first call.
                            if (cv.Wpv.IsEnterOnceAtStartChecked)
                            {
                                if (!cv.InvokedFirstTime)
                                {
                                    RunTimeCwpv.Add(cv);
                                    cv.InvokedFirstTime = true;
                                }
                            }
                            else
                            {
                                // set at every specified interval, only add entry interval reached
                                if (cv.Wpv.IsSetPropertyIntervalChecked)
                                {
                                    // The prompt is added when the count is 0, and the count wraps
                                    // at SetPropertyInterval. With an interval of 3, the property
                                    // is asked on calls 1, 4, 7 and so on, and the stored text is
                                    // returned between them; an interval of 0 or 1 asks on every
                                    // call.
                                    if (cv.CurrentIntervalCount == 0)
                                    {
                                        RunTimeCwpv.Add(cv);
                                    }
                                    cv.CurrentIntervalCount++;
                                    if (cv.CurrentIntervalCount >= cv.Wpv.SetPropertyInterval)
                                    {
                                        cv.CurrentIntervalCount = 0;
                                    }
                                }
                                else
                                {
                                    RunTimeCwpv.Add(cv);
                                }
                            }
                            // Stores the current text in the map; for a property prompted on this
                            // call, the dialog below overwrites this entry with the new input.
                            returnValue.Add(cv.Wpv.DisplayName, cv.Wpv.PropertyValue);
                        }
                    }
                }
                // Add throws if two loaded operations share a guid.
                returnDictionary.Add(od.OperationGuid, returnValue);
            }
            if (RunTimeCwpv.Count > 0)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    var dialog = new WaveformPropertiesDialog();
                    var dlgvm = dialog.DataContext as WaveformPropertiesDialogViewModel;
                    dlgvm.WaveformPropertyValues = new ObservableCollection<WaveformPropertyValue>();
                    // The dialog gets new objects carrying only each property's display name and
                    // display order, not its stored value.
                    for (int i = 0; i < RunTimeCwpv.Count; i++)
                    {
                        WaveformPropertyValue wpv = new WaveformPropertyValue();
                        wpv.DisplayName = RunTimeCwpv[i].Wpv.DisplayName;
                        wpv.DisplayOrder = RunTimeCwpv[i].Wpv.DisplayOrder;
                        dlgvm.WaveformPropertyValues.Add(wpv);
                    }
                    dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    dialog.Owner = System.Windows.Application.Current.MainWindow;
                    dialog.ShowDialog();

                    // loop through user input values
                    for (int i = 0; i < dlgvm.WaveformPropertyValues.Count; i++)
                    {
                        // Writes into the owning operation's dictionary; the indexer adds the
                        // key if it is missing.
                        var theProp = RunTimeCwpv.FirstOrDefault(x => x.Wpv.DisplayName == dlgvm.WaveformPropertyValues[i].DisplayName);
                        // Contains compares by reference, so it finds the operation that holds
                        // this exact wrapper.
                        var owningOperation = OperationInfo.First(o => o.Properties.Contains(theProp));
                        returnDictionary[owningOperation.OperationGuid][dlgvm.WaveformPropertyValues[i].DisplayName] = dlgvm.WaveformPropertyValues[i].PropertyValue;
                        theProp.Wpv.PropertyValue = dlgvm.WaveformPropertyValues[i].PropertyValue;
                        int.TryParse(dlgvm.WaveformPropertyValues[i].PropertyValue, out int value);
                        // The parsed number, or 0 for non-integer text, goes to CurrentValue and
                        // to the wrapped property's StartingValue. The wrapper's own
                        // StartingValue, which restarts return to, is left as it was.
                        theProp.CurrentValue = value;
                        theProp.Wpv.StartingValue = value;
                    }
                });
            }
            return returnDictionary;
        }
        /// <summary>
        /// Lookup by OperationParameterId for properties sourced from an operation parameter. It is
        /// null until assigned, and GetValues reads it for those properties.
        /// </summary>
        public static Dictionary<string, string> OperationParameters { get; set; } = null;
    }
    /// <summary>
    /// One loaded EnterWaveformProperties operation: its guid and the per-run state of each of its
    /// properties.
    /// </summary>
    class OperationData
    {
        public Guid OperationGuid { get; set; }
        public List<CalculatedWaveformPropertyValue> Properties { get; set; }
    }
    /// <summary>
    /// Wraps a property with state that persists across GetValues calls. InvokedFirstTime gates
    /// first-call seeding, StartingValue is the restart target and CurrentValue the running number.
    /// CurrentIntervalCount drives either increment steps or the set-property prompt interval, and
    /// RestartIntervalCount drives restarts.
    /// </summary>
    class CalculatedWaveformPropertyValue
    {
        public WaveformPropertyValue Wpv { get; set; }
        public bool InvokedFirstTime { get; set; } = false;
        public int StartingValue { get; set; } = 0;
        public int CurrentValue { get; set; } = 0;
        public int CurrentIntervalCount { get; set; } = 0;
        public int RestartIntervalCount { get; set; } = 0;
    }
}
