/*
 * OrderHeader summarises one order: its number, status, date span and customer. IsOpen and
 * DateRange are computed on read and left out of JSON, and OrderHeaderPage pairs one page of
 * headers with a Total.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalbeRio.Models
{
    public class OrderHeader
    {
        public Guid OrderId { get; set; }

        public long OrderNo { get; set; }

        public string Status { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public DateTime OrderDate { get; set; }

        public Guid CustomerId { get; set; }

        public bool TimeConfirmationsOverdue { get; set; }

        [JsonIgnore]
        public bool IsOpen
        {
            // Exact, case-sensitive match on "Open".
            get { return Status == "Open"; }
        }

        [JsonIgnore]
        public string DateRange
        {
            // Each slash in MM/dd/yyyy becomes the culture's date separator, and the end date is
            // joined to the start by " - ".
            get { return $"{StartDate:MM/dd/yyyy} - {EndDate:MM/dd/yyyy}"; }
        }
    }

    public class OrderHeaderPage
    {
        public IList<OrderHeader> OrderHeaders { get; set; }

        public long Total { get; set; }
    }
}
