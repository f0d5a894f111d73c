using System;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.Content;

using ZalbeRio.Abstractions;
using ZalbeRio.Models;
using ZalbeRio.Localization;

namespace ZalbeRio.Droid.Services
{
    public class LocalNotificationService : ILocalNotificationService
    {
        public void SendTimeConfirmationOverdue(OrderFullfillment orderFullfillment)
        {
            var extras = new Bundle();
            // The same value as the push event "timeConfirmationsOverdue", which the customer
            // dashboard reads to open the time confirmations.
            extras.PutString("eventType", "timeConfirmationsOverdue");
            extras.PutString("orderId", orderFullfillment.OrderId.ToString());

            var intent = new Intent(global::Android.App.Application.Context, typeof(MainActivity));
            // SingleTop reuses MainActivity when it is already on top, delivering these extras to
            // it as a new intent.
            intent.AddFlags(ActivityFlags.SingleTop);
            intent.PutExtras(extras);

            TaskStackBuilder stackBuilder = TaskStackBuilder.Create(Application.Context);
            stackBuilder.AddParentStack(Java.Lang.Class.FromType(typeof(MainActivity)));
            stackBuilder.AddNextIntent(intent);

            // The id is the order number, so each order gets its own notification and a repeat for
            // the same order replaces it. Example: OrderNo 4711 gives id 4711; a value outside the
            // int range throws. It is also the request code, so each order's
            // pending intent keeps its own extras instead of taking those of the latest one.
            int notifyId = Convert.ToInt32(orderFullfillment.OrderNo);
            PendingIntent pendingIntent = PendingIntent.GetActivity(Application.Context, notifyId, intent, PendingIntentFlags.UpdateCurrent);
            var notification = new NotificationCompat.Builder(Application.Context, "snapMiscChannel")
                                    .SetContentIntent(pendingIntent)
                                    .SetContentTitle(TextResources.ZalbeRio)
                                    .SetContentText(string.Format(TextResources.Notification_Message_TimeConfirmationOverdue_Format, orderFullfillment.OrderNo))
                                    .SetColor(ContextCompat.GetColor(Application.Context, 2131034881))
                                    .SetSmallIcon(2131165667)
                                    .Build();

            // Dismisses the notification when the user taps it.
            notification.Flags = NotificationFlags.AutoCancel;

            var notificationManager = Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;
            notificationManager.Notify(notifyId, notification);
        }
    }
}
