/*
 * Leave request data: a date range, a stored day count and a reason, with seen and acknowledged
 * flags and optional ids. LeaveRequestResponse adds a res flag to the shared response fields.
 */
using System;

namespace ZalbeRio.Models
{
    public class LeaveRequestModel
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public int Days { get; set; }

        public string Reason { get; set; }

        public bool IsSeen { get; set; }

        public bool IsAcknowledge { get; set; }

        public Guid? Fk_Employee { get; set; }

        public string Employee { get; set; }

        public Guid? Id { get; set; }
    }

    public class LeaveRequestResponse : HttpResponse
    {
        public bool res { get; set; }
    }
}
