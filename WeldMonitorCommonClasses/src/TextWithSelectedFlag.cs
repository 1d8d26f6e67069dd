namespace WeldMonitorCommonClasses
{
    /// <summary>
    /// A text with a check box flag, e.g. one channel name in a query's name list.
    /// </summary>
    public class TextWithSelectedFlag
    {
        public string Text { get; set; }

        public bool IsSelected { get; set; }

        public TextWithSelectedFlag(string text, bool isSelected)
        {
            Text = text;
            IsSelected = isSelected;
        }
    }
}
