/*
 * Turns a bound boolean into a solid WPF brush, with the converter parameter choosing one of four
 * roles: TrueFill, TrueStroke, FalseFill or FalseStroke. Conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace WeldMonitorCommonClasses.Model
{
    public class BoolToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value yields a transparent brush, whatever the parameter is.
            if (value == null)
            {
                return new SolidColorBrush(Colors.Transparent);
            }

            bool v = System.Convert.ToBoolean(value);
            Color trueFill = Colors.Green;
            Color trueStroke = Colors.Transparent;
            Color falseFill = Colors.Transparent;
            Color falseStroke = Colors.Black;

            // False swaps the roles. True gives TrueFill green and FalseStroke black; false gives
            // FalseFill red and TrueStroke black; every other role is transparent.
            if (!v)
            {
                trueFill = Colors.Transparent;
                trueStroke = Colors.Black;
                falseFill = Colors.Red;
                falseStroke = Colors.Transparent;
            }

            // A parameter that is not one of the four strings falls to default and gets this
            // transparent brush.
            SolidColorBrush scb = new SolidColorBrush(Colors.Transparent);

            switch (parameter)
            {
                case "TrueFill":
                    scb = new SolidColorBrush(trueFill);
                    break;
                case "TrueStroke":
                    scb = new SolidColorBrush(trueStroke);
                    break;
                case "FalseFill":
                    scb = new SolidColorBrush(falseFill);
                    break;
                case "FalseStroke":
                    scb = new SolidColorBrush(falseStroke);
                    break;
                default: break;
            }

            return scb;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
