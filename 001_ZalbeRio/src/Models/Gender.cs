/*
 * Gender choices, with None as the zero default for an unset value.
 */
namespace ZalbeRio.Models
{
    public enum Gender
    {
        None = 0,
        Male,
        Female,
        NonBinary
    }
}
