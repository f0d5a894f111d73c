/*
 * Declaration options for onboarding, with None as zero for no choice, followed by four explicit
 * choices.
 */
namespace ZalbeRio.Models
{
    public enum PenaltyOfPerjur
    {
        None = 0,
        ACitizen = 1,
        ANoncitizen = 2,
        ALawful = 3,
        AnAlien = 4,
    }
}
