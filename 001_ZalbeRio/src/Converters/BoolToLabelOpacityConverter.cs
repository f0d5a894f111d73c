using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalbeRio.Converters
{
    /// <summary>
    /// Dims a label while the bound flag (usually IsBusy) is set.
    /// </summary>
    public class BoolToLabelOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? 0.5 : 1.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
