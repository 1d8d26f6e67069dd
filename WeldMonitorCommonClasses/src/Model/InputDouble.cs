using System.ComponentModel;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// Backs a text entry bound to a double, in the same way as InputInteger.
    /// </summary>
    public class InputDouble : INotifyPropertyChanged
    {
        private double number = 0;
        private string text = "0";

        public double Value
        {
            get
            {
                return number;
            }

            set
            {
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
                if (text != value)
                {
                    // double.TryParse uses the current culture's separators. It writes 0 when it
                    // fails, so the accepted partial entries set Value to 0; rejected input keeps it.
                    double parsed;
                    bool successful = double.TryParse(value, out parsed);
                    if (!successful)
                    {
                        if (value == "." ||
                            value == "" ||
                            value == "+" ||
                            value == "-" ||
                            value == "+." ||
                            value == "-.")
                        {
                            // Allow empty string, minus sign, decimal place, plus or minus sign plus decimal place
                            // remaining characters will be removed after they are typed
                            successful = true;
                        }
                    }
                    // Rejected text is not stored and raises no event, so the bound entry keeps
                    // its previous string.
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
