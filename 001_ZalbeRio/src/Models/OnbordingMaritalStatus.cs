/*
 * Marital status options for onboarding, with None as zero for no choice.
 */
namespace ZalbeRio.Models
{
    public enum OnbordingMaritalStatus
    {
        None = 0,
        SingleMarried = 1,
        MarriedSpouse = 2,
        HeadHousehold = 3,
    }
}
