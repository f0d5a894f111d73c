using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalbeRio.Converters
{
    /// <summary>
    /// True only when the value is a DateTime whose date part equals the local today; the time of
    /// day is ignored and any other value gives false.
    /// </summary>
    public class TodayToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date && date.Date == DateTime.Today;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
