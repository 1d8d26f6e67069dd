using System.Collections.Generic;
using System.Windows.Media;

namespace WeldMonitor.View
{
    /// <summary>
    /// Line colours for charts; the series take the first colour not yet used.
    /// </summary>
    public static class ColorPalettes
    {
        public static List<Color> ColorsForLightBackground0 { get; } = new List<Color>
        {
            Colors.Red, Colors.Blue, Colors.Green, Colors.DarkOrange, Colors.Purple,
            Colors.Brown, Colors.Teal, Colors.Black, Colors.Magenta, Colors.Olive
        };
    }
}
