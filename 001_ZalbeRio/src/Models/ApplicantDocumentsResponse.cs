/*
 * Extends HttpResponse with the array of applicant documents a request returns.
 */
namespace ZalbeRio.Models
{
    public class ApplicantDocumentsResponse : HttpResponse
    {
        public ApplicantDocuments[] DocumentList { get; set; }
    }
}
