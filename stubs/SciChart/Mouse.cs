// Stand-in for SciChart's modifier mouse arguments (SciChart.Core.Utility.Mouse, SciChart WPF
// package).
using System.Windows;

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
        public ModifierMouseArgs(Point mousePoint, int delta, MouseModifier modifier)
        {
            MousePoint = mousePoint;
            Delta = delta;
            Modifier = modifier;
        }

        public Point MousePoint { get; private set; }

        /// <summary>
        /// Wheel turn as WPF gives it: positive away from the user, 120 per notch.
        /// </summary>
        public int Delta { get; private set; }

        /// <summary>
        /// Key held during the event; a modifier may clear it before handing on to its base.
        /// </summary>
        public MouseModifier Modifier { get; set; }

        public bool Handled { get; set; }
    }
}
