using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalbeRio.Converters
{
    /// <summary>
    /// True when the bound count reaches past the index given as the parameter, so a row's
    /// label shows only while that list entry exists.
    /// </summary>
    public class StringIntToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToInt32(value ?? 0) > int.Parse(parameter.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
