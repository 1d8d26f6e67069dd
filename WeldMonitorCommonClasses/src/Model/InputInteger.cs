/*
 * Backs an integer text entry field by keeping an int and its text together. Text accepts only
 * strings that parse as an int, plus the partial entries "", "+" and "-", and updates Value and
 * raises PropertyChanged for Text on each accepted change. A rejected string leaves both fields
 * unchanged, so a bound field can show the last accepted text again.
 */
using System.ComponentModel;

namespace WeldMonitorCommonClasses.Model
{
    public class InputInteger : INotifyPropertyChanged
    {
        private int number = 0;
        private string text = "0";

        public int Value
        {
            get
            {
                return number;
            }

            set
            {
                // Setting Value directly neither updates Text nor raises PropertyChanged, so the
                // two can disagree until Text is next set.
                number = value;
            }
        }

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                // Assigning the same string again does nothing, so no change event is raised.
                if (text != value)
                {
                    // TryParse writes 0 when it fails, so "", "+" or "-" set Value to 0; a
                    // rejected string keeps it.
                    int parsed;
                    bool successful = int.TryParse(value, out parsed);
                    if (!successful)
                    {
                        if (value == "" ||
                            value == "+" ||
                            value == "-")
                        {
                            // Allow empty string and single plus or minus sign, character will be removed after they are typed
                            successful = true;
                        }
                    }
                    if (successful)
                    {
                        number = parsed;
                        text = value;
                        OnPropertyChanged("Text");
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
