/*
 * Converts in both directions between an integer source and the double a control works with,
 * treating null as zero.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalbeRio.Converters
{
    /// <summary>
    /// Joins a whole-number property to a Stepper's double value.
    /// </summary>
    public class IntToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parses with the given culture, so a string source such as "3" also becomes 3.0.
            return System.Convert.ToDouble(value ?? 0, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert.ToInt32 rounds a double to the nearest integer, with halves going to the
            // even one: 2.5 gives 2 and 3.5 gives 4.
            return System.Convert.ToInt32(value ?? 0, culture);
        }
    }
}
