/*
 * Keeps the variables defined by SetVariable operations in shared static lists. FindVariables
 * rebuilds them from an operation list and seeds values from operation parameters. For variables
 * marked for entry at runtime, it asks the user through a modal dialog on the UI thread. GetValues
 * and GetKeyForVariableName then serve those variables by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using OperationsCommon.Model;
using Application = System.Windows.Application;

namespace WeldMonitorCommonClasses.Model
{
    public static class VariableRepository
    {
        private static List<Variable> variables = new List<Variable>();
        public static Dictionary<string, string> OperationParameters { get; set; } = null;

        private static List<Variable> runTimeVariables;

        public static void FindVariables(List<OperationDiagramData> ol)
        {
            // Each call discards earlier variables, so keys from GetKeyForVariableName refer to
            // the latest call.
            variables = new List<Variable>();
            runTimeVariables = new List<Variable>();

            foreach (var operationDiagramData in ol)
            {
                if (operationDiagramData.OperationName == "SetVariable")
                {
                    Variable variable = new Variable();
                    variable.VariableName = operationDiagramData.Parameters["VariableName"];
                    variable.VariableSource = operationDiagramData.Parameters["VariableSource"];
                    variable.OperationParameterId = operationDiagramData.Parameters["OperationParameterId"];

                    variable.VariablePrompt = operationDiagramData.Parameters["VariablePrompt"];

                    bool flag;
                    // TryParse leaves flag false when the text is not a boolean, so a malformed
                    // setting reads as unchecked.
                    bool.TryParse(operationDiagramData.Parameters["EnterOnceAtStart"], out flag); 
                    variable.IsEnterOnceAtStartChecked = flag;

                    bool.TryParse(operationDiagramData.Parameters["UseSetPropertyInterval"], out flag);
                    variable.IsSetPropertyIntervalChecked = flag;
                    variable.SetPropertyInterval = operationDiagramData.Parameters["SetPropertyInterval"];

                    // AND!!!!!!!!!  Initialize with value
                    if (variable.VariableSource == "Use operation parameter")
                    {
                        // The starting value comes from the parameter's entry with the lowest
                        // sequence number, and text that is not an integer gives 0.
                        var key = OperationParameterRepository.GetLowestSequenceNumberForKey(variable.OperationParameterId);
                        var val = OperationParameterRepository.GetKvp(variable.OperationParameterId, key);
                        int theValue = 0;
                        Int32.TryParse(val, out theValue);
                        variable.VariableValue = theValue;
                    }

                    variables.Add(variable);

                    // Runtime variables are the same objects as in variables, so values entered in
                    // the dialog show in both lists.
                    if (variable.VariableSource == "Enter at runtime")
                    {
                        runTimeVariables.Add(variable);
                    }
                }
            }

            if (runTimeVariables.Count > 0)
            {
                // Invoke runs the dialog on the UI thread and waits, so FindVariables returns only
                // after the dialog is closed.
                Application.Current.Dispatcher.Invoke(new Action(() => 
                {
                

                    Views.VariablesDialog dlg = new Views.VariablesDialog();
                    ViewModel.VariablesDialogViewModel dlgvm = dlg.DataContext as ViewModel.VariablesDialogViewModel;
                    dlgvm.WaveformPropertyValues = new System.Collections.ObjectModel.ObservableCollection<WaveformPropertyValue>();
                    for (int i = 0; i < runTimeVariables.Count; i++)
                    {
                        WaveformPropertyValue how = new WaveformPropertyValue();
                        how.DisplayName = runTimeVariables[i].VariablePrompt;
                        // One row per runtime variable, shown by its prompt, in list order.
                        how.DisplayOrder = i;

                        dlgvm.WaveformPropertyValues.Add(how);
                    }

                    dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    dlg.Owner = Application.Current.MainWindow;
                    dlg.ShowDialog();

                    for (int i = 0; i < dlgvm.WaveformPropertyValues.Count; i++)
                    {
                        // Rows map back by prompt text to the first match in variables, so two
                        // variables with the same prompt both write to the first of them. An entry
                        // that is not an integer stores 0.
                        var theVar = variables.FirstOrDefault(x => x.VariablePrompt == dlgvm.WaveformPropertyValues[i].DisplayName);
                        int theValue;
                        Int32.TryParse(dlgvm.WaveformPropertyValues[i].PropertyValue, out theValue);
                        theVar.VariableValue = theValue;
                    }
                } ));
            }
        }

        /// <summary>
        /// A variable's key is its place, from 1, among the variables FindVariables found; 0 when
        /// no variable has that name.
        /// </summary>
        public static int GetKeyForVariableName(string variableName)
        {
            return variables.FindIndex(x => x.VariableName == variableName) + 1;
        }

        public static Dictionary<string, string> InitializeValues()
        {
            // Always returns a new, empty dictionary.
            Dictionary<string, string> ret = new Dictionary<string, string>();
            return ret;
        }

        /// <summary>
        /// Variable names must be unique, because Dictionary.Add throws ArgumentException on a
        /// duplicate key. A variable that uses an operation parameter takes the run's value of it
        /// from operationParameters when that holds one.
        /// </summary>
        public static Dictionary<string, string> GetValues(Dictionary<string, string> operationParameters)
        {
            Dictionary<string, string> rv = new Dictionary<string, string>();
            foreach (var varb in variables)
            {
                if (varb.VariableSource == "Use operation parameter" && operationParameters != null && operationParameters.ContainsKey(varb.OperationParameterId))
                {
                    int theValue = 0;
                    Int32.TryParse(operationParameters[varb.OperationParameterId], out theValue);
                    // The value is written back into the variable, so later GetValues calls keep
                    // it even when a later dictionary lacks the key.
                    varb.VariableValue = theValue;
                }
                // Values are stored as decimal strings of the integer.
                rv.Add(varb.VariableName, varb.VariableValue.ToString());
            }

            return rv;
        }
    }
}
