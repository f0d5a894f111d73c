using System;
using Xamarin.Forms.Maps;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// One pin of a combined trip; type 1 is the employee's (pick-up) pin, 2 the customer's.
    /// </summary>
    public class MultiPinViewModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Pin Pin { get; set; }
        public int type { get; set; }
    }
}
