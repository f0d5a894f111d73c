// Stand-in for Android's activity manager and system services: the app's task (back stack), launches, intents and the status bar.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Xamarin.Forms.Platform.Android;

namespace ZalbeRio.Stubs.Headless
{
    public sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public static class ActivityManager
    {
        private static readonly List<Activity> Task = new List<Activity>();

        public static UiLoop Looper { get; private set; } = new UiLoop();

        public static Application ApplicationContext { get; private set; } = new Application();

        public static NotificationManager NotificationManager { get; private set; } = new NotificationManager();

        public static WindowManager WindowManager { get; private set; } = new WindowManager();

        /// <summary>The activity on top of the app's task, or null when the app is not running.</summary>
        public static Activity Current => Task.Count == 0 ? null : Task[Task.Count - 1];

        /// <summary>True while an activity of the app is on screen.</summary>
        public static bool InForeground => Current != null && Current.LifecycleState == Activity.State.Resumed;

        /// <summary>A fresh phone: no activities, notifications or pending intents, a new UI loop on the calling thread.</summary>
        public static void Reset()
        {
            Kill();
            // The app's process takes its culture from the phone's locale.
            var culture = new CultureInfo(Java.Util.Locale.Default.ToLanguageTag());
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
            Looper = new UiLoop();
            Looper.Attach();
            Looper.BlockedOnUser = () => Handset.WaitingForUser || (Screen.Current?.Dialogs.Count ?? 0) > 0;
            ApplicationContext = new Application();
            NotificationManager = new NotificationManager();
            WindowManager = new WindowManager();
            PendingIntent.Reset();
            HeadlessDeserializer.Clear();
            HttpWatch.Start();
        }

        /// <summary>The app's process ends: its activities go without callbacks, and Forms forgets the app.</summary>
        public static void Kill()
        {
            foreach (var activity in Task.OfType<FormsAppCompatActivity>())
            {
                activity.Screen?.Detach();
            }

            Task.Clear();
            Xamarin.Forms.Application.Current = null;
        }

        /// <summary>The launcher icon: brings the running app to the front, or starts the launcher activity.</summary>
        public static void Launch(Type launcherActivity)
        {
            var top = Current;
            if (top != null)
            {
                if (top.LifecycleState == Activity.State.Stopped)
                {
                    top.PerformStart(true);
                    top.PerformResume();
                }

                return;
            }

            var intent = new Intent(ApplicationContext, launcherActivity) { Action = "android.intent.action.MAIN" };
            Start(intent.AddFlags(ActivityFlags.NewTask));
        }

        /// <summary>The home button: the app goes to the background.</summary>
        public static void MoveToBack()
        {
            var top = Current;
            if (top == null || top.LifecycleState == Activity.State.Stopped)
            {
                return;
            }

            if (top.LifecycleState == Activity.State.Resumed)
            {
                top.PerformPause();
            }

            top.PerformStop();
        }

        /// <summary>The back button.</summary>
        public static bool Back()
        {
            var top = Current;
            if (top == null)
            {
                return false;
            }

            top.OnBackPressed();
            return true;
        }

        /// <summary>startActivity: delivered after the caller's callback returns, as Android does.</summary>
        public static void Start(Intent intent)
        {
            Looper.Post(_ => Deliver(intent), null);
        }

        public static void Finish(Activity activity)
        {
            if (activity.IsFinishing)
            {
                return;
            }

            activity.IsFinishing = true;
            Looper.Post(_ => Remove(activity, true), null);
        }

        /// <summary>A configuration change (rotation): activities that do not handle it themselves are recreated.</summary>
        public static void ConfigurationChanged(ConfigChanges change)
        {
            var top = Current;
            var attribute = top?.GetType().GetCustomAttribute<ActivityAttribute>();
            if (top == null || attribute == null || (attribute.ConfigurationChanges & change) == change)
            {
                return;
            }

            bool visible = top.LifecycleState == Activity.State.Resumed;
            Remove(top, false);
            Create(top.GetType(), top.Intent, visible);
        }

        private static void Deliver(Intent intent)
        {
            // An intent that names only an action fails here, where Android would resolve it
            // through intent filters. The failure is also raised later on the UI loop, not thrown
            // by startActivity to its caller as Android's ActivityNotFoundException is.
            var type = intent.ComponentType ?? throw new InvalidOperationException("ActivityNotFoundException: no component in " + intent.Action);
            var attribute = type.GetCustomAttribute<ActivityAttribute>() ?? throw new InvalidOperationException("ActivityNotFoundException: " + type.FullName + " is not declared in the manifest");
            bool singleTop = attribute.LaunchMode == LaunchMode.SingleTop || (intent.Flags & ActivityFlags.SingleTop) != 0;
            int existing = Task.FindLastIndex(a => a.GetType() == type && !a.IsFinishing);
            if ((intent.Flags & ActivityFlags.ClearTop) != 0 && existing >= 0)
            {
                while (Task.Count - 1 > existing)
                {
                    Remove(Current, false);
                }

                if (singleTop)
                {
                    NewIntent(Task[existing], intent);
                    return;
                }

                Remove(Task[existing], false);
            }
            else if (singleTop && existing >= 0 && existing == Task.Count - 1)
            {
                NewIntent(Task[existing], intent);
                return;
            }

            Create(type, intent, true);
        }

        private static void Create(Type type, Intent intent, bool resume)
        {
            var previous = Current;
            if (previous?.LifecycleState == Activity.State.Resumed)
            {
                previous.PerformPause();
            }

            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            Task.Add(activity);
            activity.PerformCreate();
            activity.PerformStart(false);
            if (resume)
            {
                activity.PerformResume();
            }
            else
            {
                activity.PerformStop();
            }

            if (previous != null && previous.LifecycleState != Activity.State.Destroyed)
            {
                if (previous.LifecycleState != Activity.State.Stopped)
                {
                    previous.PerformStop();
                }

                // Only the manifest attribute is checked, so an intent's NoHistory flag has no
                // effect here. Android also drops an activity that was started with that flag.
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                {
                    Remove(previous, false);
                }
            }
        }

        private static void NewIntent(Activity activity, Intent intent)
        {
            if (activity.LifecycleState == Activity.State.Resumed)
            {
                activity.PerformPause();
                activity.PerformNewIntent(intent);
                activity.PerformResume();
                return;
            }

            activity.PerformNewIntent(intent);
            if (activity.LifecycleState == Activity.State.Stopped)
            {
                activity.PerformStart(true);
            }

            activity.PerformResume();
        }

        /// <summary>Takes an activity out of the task; the one below comes back when the top one goes.</summary>
        private static void Remove(Activity activity, bool showBelow)
        {
            int index = Task.IndexOf(activity);
            if (index < 0)
            {
                return;
            }

            if (activity.LifecycleState == Activity.State.Resumed)
            {
                activity.PerformPause();
            }

            Task.RemoveAt(index);
            var below = Current;
            if (showBelow && index == Task.Count && below != null && below.LifecycleState == Activity.State.Stopped)
            {
                below.PerformStart(true);
                below.PerformResume();
            }

            if (activity.LifecycleState != Activity.State.Stopped)
            {
                activity.PerformStop();
            }

            activity.PerformDestroy();
        }
    }
}
