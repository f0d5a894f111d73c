/*
 * Notification data with a subject, a body, active and seen flags, and an Employee string.
 */
using System;

namespace ZalbeRio.Models
{
    public class NotificationsViewModel
    {
        public Guid Id { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public bool IsActive { get; set; }

        public bool IsSeen { get; set; }

        public string Employee { get; set; }
    }
}
