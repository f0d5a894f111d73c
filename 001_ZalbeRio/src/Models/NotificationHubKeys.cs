/*
 * String keys and values for notification message data. They name the keys that carry the order
 * id, event type, source and alert text, list the known event types, and mark whether a message
 * was raised locally or arrived by push.
 */
namespace ZalbeRio.Models
{
    public static class NotificationHubKeys
    {
        // Message data keys
        public const string OrderId = "orderId";

        public const string EventType = "eventType";
        public const string SourceType = "sourceType";

        public const string EventType_OrderFilled = "orderFilled";
        public const string EventType_JobAssigned = "jobAssigned";
        public const string EventType_OrderTimeConfirmationsOverdue = "orderTimeConfirmationsOverdue";
        //Time Confirmations Overdue
        public const string EventType_TimeConfirmationsOverdue = "timeConfirmationsOverdue";
        /// <summary>
        /// Title and body for the overdue time confirmations alert; unlike the other constants,
        /// these are user-facing text rather than keys.
        /// </summary>
        public const string EventType_TimeConfirmationsOverdue_Title = "Time Confirmations Overdue";
        public const string EventType_TimeConfirmationsOverdue_Body = "There are time confirmations that are overdue.";

        public const string EventType_Unknown = "unknown";


        /// <summary>
        /// Values for the sourceType key, which tell a locally raised notification from a pushed
        /// one.
        /// </summary>
        public const string SourceType_Local = "local";
        public const string SourceType_Push = "push";

        /// <summary>
        /// Keys under which alert title and body text travel in the message data.
        /// </summary>
        public const string AlertTitle = "alertTitle";
        public const string AlertBody = "alertBody";
    }
}
