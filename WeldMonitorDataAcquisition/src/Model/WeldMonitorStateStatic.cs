/*
 * Holds one shared WeldMonitorState, from which MultipleSamples reads its batch settings.
 */
namespace WeldMonitorDataAcquisition.Model
{
    public static class WeldMonitorStateStatic
    {
        public static WeldMonitorState WeldMonitorState { get; set; }
    }
}
