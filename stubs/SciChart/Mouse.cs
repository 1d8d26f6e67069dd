// Stand-in for SciChart's modifier mouse arguments (SciChart.Core.Utility.Mouse, SciChart WPF
// package).

namespace SciChart.Core.Utility.Mouse
{
    public enum MouseModifier
    {
        None,
        Shift,
        Ctrl
    }

    public class ModifierMouseArgs
    {
        /// <summary>
        /// Key held during the event; a modifier may clear it before handing on to its base.
        /// </summary>
        public MouseModifier Modifier { get; set; }
    }
}
