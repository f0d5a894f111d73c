/*
 * Extends HttpResponse with one ApplicationMain record holding the platform release numbers.
 */
namespace ZalbeRio.Models
{
    public class ApplicationMainResponse : HttpResponse
    {
        public ApplicationMain applicationMains { get; set; }
    }
}
