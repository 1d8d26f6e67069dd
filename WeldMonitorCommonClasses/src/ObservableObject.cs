/*
 * Declares an empty class with no members or behavior of its own.
 */
namespace WeldMonitorCommonClasses
{
    public class ObservableObject
    {
    }
}
