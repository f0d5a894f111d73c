/*
 * Holds an image as a data URI string plus a default flag.
 */
namespace ZalbeRio.Models
{
    public class ProfileImage
    {
        public string ImageDataUri { get; set; }

        public bool IsDefault { get; set; }
    }
}
