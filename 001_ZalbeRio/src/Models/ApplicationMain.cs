/*
 * Carries the Android and iOS release numbers as plain strings, not parsed versions.
 */
namespace ZalbeRio.Models
{
    public class ApplicationMain
    {
        public string AndroidReleaseNumber { get; set; }
        public string AppleIosReleaseNumber { get; set; }
    }
}
