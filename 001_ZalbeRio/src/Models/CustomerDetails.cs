/*
 * Holds a customer's name and disabled flag, with both franchise identifiers kept as strings.
 */
namespace ZalbeRio.Models
{
    public class CustomerDetails
    {
        public string Name { get; set; }
        public bool IsDisabled { get; set; }
        public string FranchiseId { get; set; }
        public string FranchiseNumber { get; set; }
    }
}
