using System;
using System.Collections.Generic;
using System.Linq;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// The list of variable values of a run (VariableRepository.GetValues) holds the variables in
    /// the repository's order, so a name's key in the list is its repository key.
    /// </summary>
    public static class ListVariableRepository
    {
        public static int GetKeyListForVariableName(string variableName)
        {
            return VariableRepository.GetKeyForVariableName(variableName);
        }
    }

    /// <summary>
    /// Keys of a run's values count from 1 in the order of the values, so the highest key is the
    /// number of values.
    /// </summary>
    public static class VariableValuesExtensions
    {
        public static int GetVariableKeyWithHighestIndex(this Dictionary<string, string> values)
        {
            return values.Count;
        }

        public static int GetVariableKeyWithHighestIndex(this Dictionary<Guid, Dictionary<string, string>> values)
        {
            return values.Values.Sum(x => x.Count);
        }
    }
}
