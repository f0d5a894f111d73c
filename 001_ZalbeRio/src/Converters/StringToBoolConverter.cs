using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalbeRio.Converters
{
    /// <summary>
    /// True when the text is not blank, so empty address lines stay hidden.
    /// </summary>
    public class StringToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrWhiteSpace(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
