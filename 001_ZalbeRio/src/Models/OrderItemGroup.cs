/*
 * Observable collection of order item summaries tagged with one Date, raising change events on
 * edits.
 */
using System;
using System.Collections.ObjectModel;

namespace ZalbeRio.Models
{
    public class OrderItemGroup : ObservableCollection<OrderItemSummary>
    {
        public DateTime Date { get; set; }
    }
}
