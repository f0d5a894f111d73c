/*
 * Response wrapper with an array of notifications and a Total count beside the shared fields.
 */
namespace ZalbeRio.Models
{
    public class NotificationsResponse : HttpResponse
    {
        public NotificationsViewModel[] Notification { get; set; }
        public int Total { get; set; }
    }
}
