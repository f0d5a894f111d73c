/*
 * Response wrapper with an array of job orders and a Total count beside the shared fields.
 */
namespace ZalbeRio.Models
{
    public class JobOrdersResponse : HttpResponse
    {
        public JobOrder[] JobOrders { get; set; }
        public int Total { get; set; }
    }
}
