/*
 * Handles Firebase Cloud Messaging on Android. When Firebase issues a new registration token, the
 * token is sent with the device id to the notification hub through NotificationHubService. When a
 * message arrives, its data becomes a local notification that opens MainActivity. OnCreate builds
 * the HTTP client and the hub service before any token callback can use them. A failed
 * registration becomes an exception with the server's error text, which OnNewToken logs and
 * reports rather than letting it escape.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using Android.App;
using Android.Util;

using Firebase.Messaging;

using Microsoft.AppCenter.Crashes;

using ZalbeRio.Abstractions;
using ZalbeRio.Config;
using ZalbeRio.Services;
using ZalbeRio.Localization;


namespace ZalbeRio.Droid.AndroidServices
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class SnapFirebaseMessagingService : FirebaseMessagingService
    {
        const string tag = nameof(SnapFirebaseMessagingService);

        NotificationHubService notificationHubService;

        public override void OnCreate()
        {
            var configOptions = ConfigOptions.Instance;
            var httpClientHandler = new HttpClientHandler();
            // Each request passes through the retry handler and then the plain HttpClientHandler,
            // using the configured API base address and a 30 second timeout.
            var retryHandler = new Microsoft.Rest.RetryDelegatingHandler { InnerHandler = httpClientHandler };
            var httpClient = new HttpClient(retryHandler) { BaseAddress = new Uri(configOptions.ApiUri), Timeout = TimeSpan.FromSeconds(30) };
            notificationHubService = new NotificationHubService(configOptions, new SilentConnectivityService(), httpClient);

            base.OnCreate();
        }

        // Nothing awaits this async void method, so registration errors are caught here, logged
        // and sent to App Center Crashes. base.OnNewToken runs after the attempt either way.
        public override async void OnNewToken(string token)
        {
            Log.Debug(tag, $"New token: {token}");

            try
            {
                await SendRegistrationToServer(token);
            }
            catch (Exception ex)
            {
                Log.Error(tag, ex.ToString());

                Crashes.TrackError(ex);
            }

            base.OnNewToken(token);
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            Log.Debug(tag, $"From: {message.From}");
            Log.Debug(tag, $"Notification Message Body: {message.GetNotification()?.Body}");
            // All three data keys are optional and each falls back to a default, so a message with
            // an empty data map still produces a notification.
            if (!message.Data.TryGetValue("eventType", out var eventType))
            {
                eventType = "unknown";
            }

            if (!message.Data.TryGetValue("alertTitle", out var alertTitle))
            {
                alertTitle = TextResources.ZalbeRio;
            }

            if (!message.Data.TryGetValue("alertBody", out var alertMessage))
            {
                // The event type picks the body only when alertBody is missing. Example: data
                // {eventType: jobAssigned} with no alertTitle or alertBody gives title
                // TextResources.ZalbeRio and the shift assigned text; any other event type gives
                // the default text.
                switch (eventType)
                {
                    case "timeConfirmationsOverdue":
                        alertMessage = TextResources.Notification_Message_TimeConfirmationsOverdue;
                        break;

                    case "jobAssigned":
                        alertMessage = TextResources.Notification_Message_ShiftAssigned;
                        break;

                    default:
                        alertMessage = TextResources.Notification_Message_Default;
                        break;
                }
            }

            CreateLocalNotification(alertTitle, alertMessage, message.Data);

            base.OnMessageReceived(message);
        }

        async Task SendRegistrationToServer(string token)
        {
            // DeviceId is the value that DeviceConstants.DeviceId returns, as the tag updates send.
            var pnRegistration = new Models.PushNotificationRegistration {
                DeviceId = new Droid.Services.DeviceConstants().DeviceId,
                Platform = Models.MobilePlatform.Android,
                RegistrationId = token
            };

            var result = await notificationHubService.UpdateNotificationHubRegistrationAsync(pnRegistration);

            // The message joins the general error and every model error, one per line, and is
            // empty if both are missing.
            if (result.HasErrors)
            {
                var sb = new System.Text.StringBuilder();

                if (result.Error != null)
                {
                    sb.AppendLine(result.Error.ToString());
                }

                if (result.ModelErrors != null && result.ModelErrors.Count > 0)
                {
                    foreach (var error in result.ModelErrors.Values)
                    {
                        sb.AppendLine(error.ToString());
                    }
                }

                throw new Exception(sb.ToString());
            }

            Log.Debug(tag, "Token successfully synced with server.");
        }

        void CreateLocalNotification(string title, string body, System.Collections.Generic.IDictionary<string,string> data)
        {
            var intent = new Android.Content.Intent(this, typeof(MainActivity));
            intent.AddFlags(Android.Content.ActivityFlags.ClearTop);

            // Each data entry is copied as a string extra, so MainActivity can read keys such as
            // eventType from the intent.
            foreach (var key in data.Keys)
            {
                intent.PutExtra(key, data[key]);
            }
            // Request code 0 with UpdateCurrent means all push notifications share one pending
            // intent, and the latest message's extras replace the earlier ones.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Mutable);

            var notificationBuilder = new AndroidX.Core.App.NotificationCompat.Builder(this, "snapMiscChannel")
                                        .SetContentIntent(pendingIntent)
                                        .SetSmallIcon(2131165667)
                                        .SetColor(AndroidX.Core.Content.ContextCompat.GetColor(this, 2131034881))
                                        .SetContentTitle(title)
                                        .SetContentText(body);

            var notificationManager = AndroidX.Core.App.NotificationManagerCompat.From(this);
            // Every push notification uses id 0, so a new one replaces the one shown before.
            notificationManager.Notify(0, notificationBuilder.Build());
        }
    }
}
