using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZalbeRio.Droid.Localization;
using ZalbeRio.Droid.Services;

namespace ZalbeRio.Droid
{
    /// <summary>
    /// SingleTop: a notification tapped while the app is open reaches this activity through
    /// OnNewIntent instead of a second copy of the app.
    /// </summary>
    [Activity(Label = "ZalbeRio", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = false, LaunchMode = LaunchMode.SingleTop,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        public const string NotificationChannelId = "snapMiscChannel";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Forms.Init(this, bundle);
            DependencyService.Register<Localize>();
            CreateNotificationChannel();

            LoadApplication(new App(GetParameters(Intent), new AndroidServiceLocator(), this));
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            var parameters = GetParameters(intent);
            if (parameters != null && ZalbeRio.App.Current != null)
            {
                ZalbeRio.App.Current.Parameters = parameters;
            }
        }

        /// <summary>
        /// The extras the activity was started with (from a notification), or null when there are none.
        /// </summary>
        static Dictionary<string, object> GetParameters(Intent intent)
        {
            var extras = intent?.Extras;
            return extras == null || extras.IsEmpty ? null : extras.KeySet().ToDictionary(key => key, key => (object)extras.GetString(key));
        }

        /// <summary>
        /// Both notifiers post to this channel; since Android 8 a post to a missing channel is dropped.
        /// </summary>
        void CreateNotificationChannel()
        {
            var channel = new NotificationChannel(NotificationChannelId, "ZalbeRio", NotificationImportance.Default);
            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
    }
}
