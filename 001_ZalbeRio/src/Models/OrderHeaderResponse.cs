/*
 * Response wrapper carrying one order header beside the shared HttpResponse fields.
 */
namespace ZalbeRio.Models
{
    public class OrderHeaderResponse : HttpResponse
    {
        public OrderHeader OrderHeader { get; set; }
    }
}
