/*
 * Holds one chart tick label; its strings start empty and HasExponent false, so only the Text a
 * label provider assigns is carried.
 */
using SciChart.Charting.Visuals.Axes.LabelProviders;

namespace WeldMonitorCommonClasses.Model
{
    class BinaryDataTickLabelViewModel : ITickLabelViewModel
    {
        public string Exponent { get; set; } = "";

        public bool HasExponent { get; set; } = false;

        public string Separator { get; set; } = "";

        public string Text { get; set; } = "";
    }
}
