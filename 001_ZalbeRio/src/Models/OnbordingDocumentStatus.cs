/*
 * Onboarding document states, numbered explicitly from Assigned at zero to Completed at four.
 */
namespace ZalbeRio.Models
{
    public enum OnbordingDocumentStatus
    {
        Assigned = 0,
        Submitted = 1,
        Rejected = 2,
        Accepted = 3,
        Completed = 4
    }
}
