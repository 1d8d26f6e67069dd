/*
 * Declares a view model class that holds no state and whose only member is an empty constructor.
 */
namespace WeldMonitorAnalysis.ViewModel
{
	class FloatingDataSelectorViewModel
	{
		public FloatingDataSelectorViewModel()
		{

		}
	}
}
