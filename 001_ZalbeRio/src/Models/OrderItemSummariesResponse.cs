/*
 * Response wrapper carrying an array of item summaries beside the shared HttpResponse fields.
 */
namespace ZalbeRio.Models
{
    public class OrderItemSummariesResponse : HttpResponse
    {
        public OrderItemSummary[] Items { get; set; }
    }
}
