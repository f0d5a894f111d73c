/*
 * Response wrapper carrying an array of fulfillments beside the shared HttpResponse fields.
 */
namespace ZalbeRio.Models
{
    public class OrderFullfillmentsResponse : HttpResponse
    {
        public OrderFullfillment[] Fullfillments { get; set; }
    }
}
