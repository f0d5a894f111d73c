using System.Globalization;

using Android.Runtime;

using ZalbeRio.Localization;

namespace ZalbeRio.Droid.Localization
{
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            // The BCP 47 tag is what .NET takes: en_US becomes en-US, and zh_CN_#Hans, with its
            // script, becomes zh-Hans-CN.
            return new CultureInfo(Java.Util.Locale.Default.ToLanguageTag());
        }
    }
}
