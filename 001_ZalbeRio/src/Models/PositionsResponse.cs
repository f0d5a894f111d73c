/*
 * Adds a Position array to HttpResponse; the array starts as null.
 */
namespace ZalbeRio.Models
{
    public class PositionsResponse : HttpResponse
    {
        public Position[] Positions { get; set; }
    }
}
