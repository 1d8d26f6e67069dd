/*
 * Running the operation sets the shared weld monitor state's IsDisplayExecutionTimeEnabled flag to
 * true; it wires no inputs and reads no parameters.
 */
namespace Operations.Model
{
	using System.Collections.Generic;
	using WeldMonitorCommonClasses.Model;

	internal class DisplayExecutionTime : Operation
	{
		public override void DoAction()
		{
			WeldMonitorStateStatic.WeldMonitorState.IsDisplayExecutionTimeEnabled = true;
		}

		public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
		{
			
		}

		public override void LoadParameters(Dictionary<string, string> parameters)
		{
			
		}
	}
}
