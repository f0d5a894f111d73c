/*
 * Adds a single ProfileImage to HttpResponse; it starts as null.
 */
namespace ZalbeRio.Models
{
    public class ProfileImageResponse : HttpResponse
    {
        public ProfileImage ProfileImage { get; set; }
    }
}
