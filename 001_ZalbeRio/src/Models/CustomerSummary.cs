/*
 * Holds a customer's counts of filled and open orders, unconfirmed time slips, and today's orders
 * and shifts.
 */
namespace ZalbeRio.Models
{
    public class CustomerSummary
    {
        public int FilledOrders { get; set; }
        public int OpenOrders { get; set; }
        public int UnconfirmedTimeSlips { get; set; }
        public int TodaysOrders { get; set; }
        public int TodaysShifts { get; set; }
    }
}
