/*
 * Extends HttpResponse with available job orders, an optional last shift start, and counts of
 * taken and unqualified orders.
 */
using System;

namespace ZalbeRio.Models
{
    public class AvailableJobOrdersResponse : HttpResponse
    {
        public AvailableJobOrder[] JobOrders { get; set; }
        public DateTime? LastShiftStart { get; set; }
        public long TotalTaken { get; set; }
        public long TotalUnqualified { get; set; }
    }
}
