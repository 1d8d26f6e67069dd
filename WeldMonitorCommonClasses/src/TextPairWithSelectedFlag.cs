/*
 * Holds two strings and a selection flag that round-trip through Text as "text0|text1|flag".
 * Parsing splits on '|', copies the first part into both strings before overriding the second, and
 * keeps the flag unless a third part exists. Only IsSelected raises PropertyChanged.
 */
using System.ComponentModel;
using System.Linq;

namespace WeldMonitorCommonClasses
{
    public class TextPairWithSelectedFlag: INotifyPropertyChanged, System.ICloneable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Text
        {
            // Uses Text1, so an empty second part reads as the first: "a||0" gives "a|a|0".
            get => Text0 + "|" + Text1 + "|" + (IsSelected ? "1" : "0");
            set
            {
                _text0 = "";
                _text1 = "";

                char[] separator = { '|' };
                string[] textParts = value.Split(separator);

                if(textParts.Count() > 0) _text0 = textParts[0];
                if(textParts.Count() > 0) _text1 = textParts[0];
                if(textParts.Count() > 1) _text1 = textParts[1];
                // Any third part other than "1" clears the flag; without a third part the flag
                // keeps its current value, initially true.
                if(textParts.Count() > 2) IsSelected = textParts[2] == "1";
            }
        }

        public string Text0
        {
            get => _text0;
            set => _text0 = value;
        }

        public string Text1
        {
            get => _text1.Count() >= 1 ? _text1 : _text0;
            set => _text1 = value;
        }

        public bool IsSelected
        {
            set { _isSelected = value; OnPropertyChanged("IsSelected"); }
            get => _isSelected;
        }

        private bool _isSelected = true;
        private string _text0 = "";
        private string _text1 = "";

        public override string ToString()
        {
            // Unlike Text, this omits the flag.
            return Text0 + "|" + Text1;
        }

        public TextPairWithSelectedFlag(string text)
        {
            Text = text;
        }

        public TextPairWithSelectedFlag(string text0, string text1, bool isSelected)
        {
            Text0 = text0;
            Text1 = text1;
            IsSelected = isSelected;
        }

        protected void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public object Clone()
        {
            // Shallow copy; the clone also keeps the current PropertyChanged subscribers.
            return MemberwiseClone();
        }
    }
}
