namespace ZalbeRio.Models
{
    /// <summary>
    /// This object is used by the mobile apps to register for notifications.
    /// </summary>
    public class PushNotificationRegistration
    {
        /// <summary>
        /// Platform tells which push service issued RegistrationId.
        /// </summary>
        public string RegistrationId { get; set; }

        public string DeviceId { get; set; }

        public MobilePlatform Platform { get; set; }
    }
}
