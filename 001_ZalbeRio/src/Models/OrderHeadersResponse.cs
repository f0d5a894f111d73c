/*
 * Response wrapper carrying an array of order headers beside the shared HttpResponse fields.
 */
namespace ZalbeRio.Models
{
    public class OrderHeadersResponse : HttpResponse
    {
        public OrderHeader[] OrderHeaders { get; set; }
    }
}
