/*
 * Single-letter codes for the two user kinds, employee and customer.
 */
namespace ZalbeRio.Models
{
    public static class UserType
    {
        public const string Employee = "e";
        public const string Customer = "c";
    }
}
