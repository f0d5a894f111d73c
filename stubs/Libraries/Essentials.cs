// Stand-in for Xamarin.Essentials (AppInfo, Browser, Launcher, Map): what the app opens goes to Handset.Open.
using System;
using System.Globalization;
using System.Threading.Tasks;
using ZalbeRio.Stubs;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string BuildString => Handset.BuildString;
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            Handset.Open(uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri)
        {
            return OpenAsync(uri.OriginalString);
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Handset.Open(uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri)
        {
            return OpenAsync(uri.OriginalString);
        }
    }

    public static class Map
    {
        /// <summary>Opens e.g. geo:42.1,-71.2?q=42.1,-71.2(Name)&amp;mode=driving.</summary>
        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            var point = latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture);
            var uri = "geo:" + point + "?q=" + point;
            if (!string.IsNullOrEmpty(options?.Name))
            {
                uri += "(" + options.Name + ")";
            }

            if (options != null && options.NavigationMode != NavigationMode.None)
            {
                uri += "&mode=" + options.NavigationMode.ToString().ToLowerInvariant();
            }

            Handset.Open(uri);
            return Task.CompletedTask;
        }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }

        public NavigationMode NavigationMode { get; set; }
    }

    /// <summary>
    /// This enum has fewer values than the Xamarin.Essentials one, which also has modes such as
    /// Bicycling and Transit.
    /// </summary>
    public enum NavigationMode
    {
        None,
        Walking,
        Driving
    }
}
