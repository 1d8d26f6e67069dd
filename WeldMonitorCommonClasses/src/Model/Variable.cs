/*
 * Holds the settings of one variable read from a SetVariable operation, plus VariableValue, the
 * integer VariableRepository assigns from an operation parameter or a runtime entry.
 */
namespace WeldMonitorCommonClasses.Model
{
    public class Variable
    {
        public string VariableName { get; set; } = "";
        public string VariableSource { get; set; } = "";
        public string OperationParameterId { get; set; } = "";
        public string VariablePrompt { get; set; } = "";

        public bool IsEnterOnceAtStartChecked { get; set; } = false;

        public bool IsSetPropertyIntervalChecked { get; set; } = false;
        public string SetPropertyInterval { get; set; } = "";

        public int VariableValue { get; set; } = 0;
    }
}
