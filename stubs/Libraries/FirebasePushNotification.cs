// Stand-in for Plugin.FirebasePushNotification: the device raises new tokens.
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotificationManager Current { get; internal set; } = new FirebasePushNotificationManager();
    }

    public interface IFirebasePushNotification
    {
        event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;

        event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;

        void Subscribe(string topic);
    }

    public class FirebasePushNotificationManager : IFirebasePushNotification
    {
        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;

        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;

        /// <summary>
        /// This does nothing here, whereas the real plugin subscribes the device to the Firebase
        /// topic so that topic messages reach it.
        /// </summary>
        public void Subscribe(string topic)
        {
        }

        public void RaiseTokenRefresh(string token)
        {
            this.OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
        }
    }

    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token)
        {
            this.Token = token;
        }

        public string Token { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data)
        {
            this.Data = data;
        }

        public IDictionary<string, object> Data { get; }
    }
}
