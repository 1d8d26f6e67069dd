using System.Threading.Tasks;


namespace Operations.Model
{
    /// <summary>
    /// Static helper class to provide a TaskScheduler into the class DataVectorProvider
    /// </summary>
    public static class UIScheduler 
    {
		/// <summary>
		/// Holds null until the user interface assigns a scheduler, so readers must not rely on it
		/// before then; no locking guards reads or writes.
		/// </summary>
		private static TaskScheduler _scheduler;
		/// <summary>
		/// The static TaskScheduler, readable (intended for DataVectorProvider) 
		/// and settable (intended for GUI portion of application)
		/// </summary>
		public static  TaskScheduler Scheduler {  get { return _scheduler; } set { _scheduler = value; } }
    }
}
