/*
 * Response wrapper carrying one fulfillment beside the shared HttpResponse fields.
 */
namespace ZalbeRio.Models
{
    public class OrderFullfillmentResponse : HttpResponse
    {
        public OrderFullfillment Fullfillment { get; set; }
    }
}
