/*
 * Exposes one shared static integer, NotInDB, initialised to zero and writable.
 */
namespace WeldMonitorCommonClasses
{
    public class CommonConstants
    {
        public static int NotInDB = 0;
    }
}
