/*
 * Supplies a CultureInfo for localization through its one method.
 */
using System.Globalization;

namespace ZalbeRio.Localization
{
      public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
    }
}
