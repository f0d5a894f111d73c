/*
 * Pairs an email address with a numeric customer number for an onboarding request.
 */
namespace ZalbeRio.Models
{
    public class CustomerOnBoardRequest
    {
        public string EmailAddress { get; set; }
        public long CustomerNumber { get; set; }
    }
}
