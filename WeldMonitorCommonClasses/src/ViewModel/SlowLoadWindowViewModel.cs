/*
 * Internal view model with an empty constructor and no state.
 */
namespace WeldMonitorCommonClasses.ViewModel
{
    class SlowLoadWindowViewModel
    {
        public SlowLoadWindowViewModel()
        {

        }
    }
}
