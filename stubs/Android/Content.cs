// Stand-in for Android.Content, Android.OS, Android.Provider and Android.Util of Mono.Android: contexts, intents, bundles, the secure settings and Log.
using System;
using System.Collections.Generic;
using System.Linq;
using ZalbeRio.Stubs;
using ZalbeRio.Stubs.Headless;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string WindowService = "window";

        public virtual Context ApplicationContext => ActivityManager.ApplicationContext;

        public virtual ContentResolver ContentResolver => ContentResolver.Phone;

        public virtual void StartActivity(Intent intent)
        {
            ActivityManager.Start(intent);
        }

        /// <summary>The phone's system services: the one NotificationManager and the one window manager.</summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case NotificationService:
                    return ActivityManager.NotificationManager;
                case WindowService:
                    return ActivityManager.WindowManager;
                default:
                    // Any other service name gives null in this stub, while Android serves many
                    // more names, such as the alarm or connectivity service.
                    return null;
            }
        }
    }

    public class ContextWrapper : Context
    {
    }

    /// <summary>The phone's one content resolver, through which the settings are read.</summary>
    public sealed class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Phone = new ContentResolver();

        private ContentResolver()
        {
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x04000000,
        NoHistory = 0x40000000,
    }

    public class Intent : Java.Lang.Object
    {
        public Intent()
        {
        }

        public Intent(string action)
        {
            this.Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            this.ComponentType = type;
        }

        /// <summary>Copy, as the system hands a stored intent to the activity it starts.</summary>
        public Intent(Intent other)
        {
            this.Action = other.Action;
            this.ComponentType = other.ComponentType;
            this.Flags = other.Flags;
            this.Extras = other.Extras == null ? null : new Android.OS.Bundle(other.Extras);
        }

        public string Action { get; set; }

        /// <summary>The activity class the intent names (Android's component).</summary>
        public Type ComponentType { get; set; }

        public ActivityFlags Flags { get; set; }

        /// <summary>Null while the intent has no extras, as on Android.</summary>
        public Android.OS.Bundle Extras { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            this.Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            (this.Extras ??= new Android.OS.Bundle()).PutString(name, value);
            return this;
        }

        public Intent PutExtras(Android.OS.Bundle extras)
        {
            var bundle = this.Extras ??= new Android.OS.Bundle();
            foreach (var key in extras.KeySet())
            {
                bundle.PutString(key, extras.GetString(key));
            }

            return this;
        }

        /// <summary>Android's Intent.filterEquals: action and component, not the extras.</summary>
        public bool FilterEquals(Intent other)
        {
            return other != null && this.Action == other.Action && this.ComponentType == other.ComponentType;
        }
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public Bundle()
        {
        }

        public Bundle(Bundle other)
        {
            foreach (var pair in other.values)
            {
                this.values[pair.Key] = pair.Value;
            }
        }

        public bool IsEmpty => this.values.Count == 0;

        /// <summary>
        /// This stub's Bundle holds only strings, while Android's Bundle also stores numbers,
        /// booleans, parcelables and other types under their own put and get methods.
        /// </summary>
        public void PutString(string key, string value)
        {
            this.values[key] = value;
        }

        public string GetString(string key)
        {
            return this.values.TryGetValue(key, out var value) ? value : null;
        }

        public bool ContainsKey(string key)
        {
            return this.values.ContainsKey(key);
        }

        public ICollection<string> KeySet()
        {
            return this.values.Keys.ToList();
        }

        public int Size()
        {
            return this.values.Count;
        }

        public override string ToString()
        {
            return "Bundle[{" + string.Join(", ", this.values.Select(p => p.Key + "=" + p.Value)) + "}]";
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>This phone's ANDROID_ID (64 bits in hex), and null for a setting it does not hold.</summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                // The stub returns the same fixed ANDROID_ID on every call, where Android reads
                // the value held by the device.
                return name == AndroidId ? "5f3c9a0e7b21d486" : null;
            }
        }
    }
}

namespace Android.Util
{
    /// <summary>Logcat: lines go to the device log.</summary>
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            return Write("D", tag, msg);
        }

        public static int Info(string tag, string msg)
        {
            return Write("I", tag, msg);
        }

        public static int Error(string tag, string msg)
        {
            return Write("E", tag, msg);
        }

        private static int Write(string level, string tag, string msg)
        {
            Handset.Log?.Invoke(level + "/" + tag + ": " + msg);
            return msg?.Length ?? 0;
        }
    }
}
