using System.Globalization;

using Android.Runtime;

using ZalbeRio.Localization;

namespace ZalbeRio.Droid.Localization
{
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            // Java locale strings use underscores, so en_US becomes en-US for .NET.
            return new CultureInfo(Java.Util.Locale.Default.ToString().Replace("_", "-"));
        }
    }
}
