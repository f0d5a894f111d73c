/*
 * Extends HttpResponse with a single CustomerSummary of order and time slip counts.
 */
namespace ZalbeRio.Models
{
    public class CustomerSummaryResponse : HttpResponse
    {
        public CustomerSummary CustomerSummary { get; set; }
    }
}
