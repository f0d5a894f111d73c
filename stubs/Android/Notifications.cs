// Stand-in for Android's notifications (Android.App Notification*, PendingIntent, TaskStackBuilder; AndroidX.Core NotificationCompat, ContextCompat).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using ZalbeRio.Stubs.Headless;

namespace Android.App
{
    [Flags]
    public enum NotificationFlags
    {
        AutoCancel = 16,
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        NoCreate = 0x20000000,
        CancelCurrent = 0x10000000,
        UpdateCurrent = 0x08000000,
        Immutable = 0x04000000,
        Mutable = 0x02000000,
    }

    public class Notification : Java.Lang.Object
    {
        public NotificationFlags Flags { get; set; }

        public string ChannelId { get; internal set; }

        public string ContentTitle { get; internal set; }

        public string ContentText { get; internal set; }

        public PendingIntent ContentIntent { get; internal set; }

        public int SmallIcon { get; internal set; }

        public int Color { get; internal set; }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            this.Id = id;
            this.Name = name;
            this.Importance = importance;
        }

        public string Id { get; }

        public string Name { get; }

        public NotificationImportance Importance { get; }

        public string Description { get; set; }
    }

    /// <summary>The status bar: what is posted, newest first; a post to a channel never created is dropped (Android 8+).</summary>
    public class NotificationManager : Java.Lang.Object
    {
        private readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();
        private readonly List<KeyValuePair<int, Notification>> shown = new List<KeyValuePair<int, Notification>>();

        /// <summary>Device hook: the posted notifications with their ids, newest first.</summary>
        public IReadOnlyList<KeyValuePair<int, Notification>> Shown => this.shown;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            // Re-creating a channel with the same id replaces it wholesale here, importance
            // included. Android instead keeps the existing channel and updates only some of its
            // settings, such as its name and description.
            this.channels[channel.Id] = channel;
        }

        public void Notify(int id, Notification notification)
        {
            if (notification.ChannelId == null || !this.channels.ContainsKey(notification.ChannelId))
            {
                Android.Util.Log.Error("NotificationService", "No Channel found for channelId=" + notification.ChannelId + ", id=" + id);
                return;
            }

            var icon = AppResources.Name(notification.SmallIcon);
            if (icon == null || !(icon.StartsWith("drawable/", StringComparison.Ordinal) || icon.StartsWith("mipmap/", StringComparison.Ordinal)))
            {
                throw new ArgumentException("Invalid notification (no valid small icon): " + notification.SmallIcon);
            }

            this.Cancel(id);
            this.shown.Insert(0, new KeyValuePair<int, Notification>(id, notification));
        }

        public void Cancel(int id)
        {
            this.shown.RemoveAll(p => p.Key == id);
        }
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        private static readonly List<PendingIntent> Active = new List<PendingIntent>();

        private PendingIntent(int requestCode, Intent intent, PendingIntentFlags flags)
        {
            this.RequestCode = requestCode;
            this.Intent = intent;
            this.PendingFlags = flags;
        }

        public int RequestCode { get; }

        /// <summary>The intent the system starts when the pending intent is sent.</summary>
        public Intent Intent { get; private set; }

        public PendingIntentFlags PendingFlags { get; }

        /// <summary>
        /// Android keeps one pending intent per request code and filter-equal intent (extras do not count): the first one's
        /// extras stay unless UpdateCurrent replaces them or CancelCurrent makes a new one; NoCreate only looks it up.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            var existing = Active.FirstOrDefault(p => p.RequestCode == requestCode && p.Intent.FilterEquals(intent));
            if (existing != null && (flags & PendingIntentFlags.CancelCurrent) != 0)
            {
                existing.Cancel();
                existing = null;
            }

            if ((flags & PendingIntentFlags.NoCreate) != 0)
            {
                return existing;
            }

            if (existing != null)
            {
                if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
                {
                    existing.Intent = UpdateExtras(existing.Intent, intent);
                }

                return existing;
            }

            // No check is made that Immutable or Mutable is among the flags. Android 12 and later
            // throw IllegalArgumentException for a pending intent without either flag when the app
            // targets that version.
            var created = new PendingIntent(requestCode, new Intent(intent), flags);
            Active.Add(created);
            return created;
        }

        public void Cancel()
        {
            Active.Remove(this);
        }

        /// <summary>What a tap on the notification does: the system starts the kept intent.</summary>
        public void Send()
        {
            if (!Active.Contains(this))
            {
                // A cancelled or never-kept pending intent throws InvalidOperationException here,
                // with the Java exception's name as its message. Android throws
                // PendingIntent.CanceledException.
                throw new InvalidOperationException("PendingIntent.CanceledException");
            }

            if ((this.PendingFlags & PendingIntentFlags.OneShot) != 0)
            {
                this.Cancel();
            }

            ActivityManager.Start(new Intent(this.Intent));
        }

        internal static void Reset()
        {
            Active.Clear();
        }

        private static Intent UpdateExtras(Intent kept, Intent fresh)
        {
            var result = new Intent(kept.Action) { ComponentType = kept.ComponentType, Flags = kept.Flags };
            if (fresh.Extras != null)
            {
                result.PutExtras(fresh.Extras);
            }

            return result;
        }
    }

    public class TaskStackBuilder : Java.Lang.Object
    {
        private readonly List<Intent> intents = new List<Intent>();

        public static TaskStackBuilder Create(Context context)
        {
            return new TaskStackBuilder();
        }

        public TaskStackBuilder AddParentStack(Java.Lang.Class sourceActivityClass)
        {
            // The body is empty, so no parent activities are added. Android adds the chain of
            // parent activities declared for that activity in the manifest.
            return this;
        }

        public TaskStackBuilder AddNextIntent(Intent nextIntent)
        {
            this.intents.Add(nextIntent);
            return this;
        }
    }
}

namespace AndroidX.Core.App
{
    using Android.App;

    public class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            private readonly Notification notification;

            public Builder(Context context, string channelId)
            {
                this.notification = new Notification { ChannelId = channelId };
            }

            public Builder SetContentTitle(string title)
            {
                this.notification.ContentTitle = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                this.notification.ContentText = text;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                this.notification.ContentIntent = intent;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                this.notification.SmallIcon = icon;
                return this;
            }

            public Builder SetColor(int argb)
            {
                this.notification.Color = argb;
                return this;
            }

            public Notification Build()
            {
                return new Notification
                {
                    Flags = this.notification.Flags,
                    ChannelId = this.notification.ChannelId,
                    ContentTitle = this.notification.ContentTitle,
                    ContentText = this.notification.ContentText,
                    ContentIntent = this.notification.ContentIntent,
                    SmallIcon = this.notification.SmallIcon,
                    Color = this.notification.Color,
                };
            }
        }
    }

    public class NotificationManagerCompat
    {
        private NotificationManagerCompat()
        {
        }

        public static NotificationManagerCompat From(Context context)
        {
            return new NotificationManagerCompat();
        }

        public void Notify(int id, Notification notification)
        {
            ActivityManager.NotificationManager.Notify(id, notification);
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>The app's colour resource with this id; an id the app lacks throws Resources.NotFoundException.</summary>
        public static int GetColor(Android.Content.Context context, int id)
        {
            return AppResources.GetColor(id);
        }
    }
}
