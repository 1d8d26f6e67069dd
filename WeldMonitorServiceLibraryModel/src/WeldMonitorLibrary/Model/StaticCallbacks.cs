/*
 * Shared CommonMethods instance the service classes forward to; Services sets it before starting
 * the listeners.
 */
using CommonMethodsLibrary;

namespace WeldMonitorLibrary.Model
{
    public static class StaticCallbacks
    {
        public static CommonMethods CommonMethods { get; set; }
    }
}
