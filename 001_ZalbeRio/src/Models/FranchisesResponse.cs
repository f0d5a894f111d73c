/*
 * Response wrapper carrying an array of franchises beside the shared HttpResponse fields.
 */
namespace ZalbeRio.Models
{
    public class FranchisesResponse : HttpResponse
    {
        public Franchise[] Franchises { get; set; }
    }
}
