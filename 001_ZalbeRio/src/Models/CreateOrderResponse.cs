/*
 * Extends HttpResponse with the OrderHeader returned for a created order.
 */
namespace ZalbeRio.Models
{
    public class CreateOrderResponse :HttpResponse
    {
        public OrderHeader OrderHeader { get; set; }
    }
}
