/*
 * Turns a bound bool into the int 0 for false or 1 for true, for one-way bindings; converting back
 * throws.
 */
using System;
using System.Windows.Data;

namespace RenviRel
{
    public class BoolToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing throws if value is null or not a bool.
            bool b = (bool)value;
            if (b == false)
                return 0;
            else return 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
