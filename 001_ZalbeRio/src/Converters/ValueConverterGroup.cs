using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace ZalbeRio.Converters
{
    /// <summary>
    /// Runs its converters in the order they were added, each on the previous one's result.
    /// </summary>
    public class ValueConverterGroup : List<IValueConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (var converter in this)
            {
                value = converter.Convert(value, targetType, parameter, culture);
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
