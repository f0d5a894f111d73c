// Stand-in for the phone itself: the state the library stand-ins read and the device program sets.
using System;
using Microsoft.Identity.Client;
using Plugin.FirebasePushNotification;

namespace ZalbeRio.Stubs
{
    public static class Handset
    {
        public const string DefaultServerUri = "http://localhost:5080/";

        public static bool IsConnected { get; set; } = true;

        /// <summary>The GPS fix; null while the phone has none.</summary>
        public static double? Latitude { get; set; }

        public static double? Longitude { get; set; }

        /// <summary>Whether the user lets the app use the location.</summary>
        public static bool LocationAllowed { get; set; } = true;

        public static string ServerUri { get; set; } = DefaultServerUri;

        public static string BuildString { get; set; } = "1";

        public static Action<string> Log { get; set; } = Console.WriteLine;

        /// <summary>True while the sign-in page waits for the user to type or tap.</summary>
        public static bool WaitingForUser { get; internal set; }

        /// <summary>Raised with each URI the app opens (browser, dialler, maps).</summary>
        public static event Action<string> Opened;

        public static void Open(string uri)
        {
            Opened?.Invoke(uri);
        }

        /// <summary>Back to a fresh phone; also drops the Opened subscribers, the Firebase handlers and the MSAL accounts.</summary>
        public static void Reset()
        {
            IsConnected = true;
            Latitude = null;
            Longitude = null;
            LocationAllowed = true;
            ServerUri = DefaultServerUri;
            BuildString = "1";
            Log = Console.WriteLine;
            WaitingForUser = false;
            Opened = null;
            CrossFirebasePushNotification.Current = new FirebasePushNotificationManager();
            PublicClientApplication.ClearCache();
        }
    }
}
