// Stand-in for Android.Views (window manager, display rotation, views) and Firebase.Messaging: the members 002 calls.
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    public enum SurfaceOrientation
    {
        Rotation0 = 0,
        Rotation90 = 1,
        Rotation180 = 2,
        Rotation270 = 3,
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    /// <summary>
    /// Rotation can be set in this stub, unlike Android, where a Display's rotation is read-only
    /// and follows the device.
    /// </summary>
    public class Display : Java.Lang.Object
    {
        /// <summary>The device turns the phone by setting this.</summary>
        public SurfaceOrientation Rotation { get; set; }
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
        }

        public ViewStates Visibility { get; set; }

        public int MinimumHeight { get; private set; }

        public void SetMinimumHeight(int minHeight)
        {
            this.MinimumHeight = minHeight;
        }

        /// <summary>
        /// Padding is ignored in this stub, unlike Android, which stores it and lays the view out
        /// again.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom)
        {
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context)
            : base(context)
        {
        }

        public int ChildCount => this.children.Count;

        public void AddView(View child)
        {
            this.children.Add(child);
        }

        public void RemoveViewAt(int index)
        {
            this.children.RemoveAt(index);
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        private readonly Notification notification;

        /// <summary>A data message (no notification part) unless a body is given.</summary>
        public RemoteMessage(IDictionary<string, string> data, string from, string notificationBody = null)
        {
            this.Data = data;
            this.From = from;
            this.notification = notificationBody == null ? null : new Notification(notificationBody);
        }

        public IDictionary<string, string> Data { get; }

        public string From { get; }

        public Notification GetNotification()
        {
            return this.notification;
        }

        public class Notification
        {
            internal Notification(string body)
            {
                this.Body = body;
            }

            public string Body { get; }
        }
    }
}
