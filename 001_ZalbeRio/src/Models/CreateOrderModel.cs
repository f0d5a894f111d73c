/*
 * Requests a new order as a list of shifts plus a source string; an empty shift list still
 * satisfies [Required].
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ZalbeRio.Models
{
    public class CreateOrderModel
    {
        [Required]
        public IList<CreateShiftModel> Shifts { get; set; }

        [Required]
        public string Source { get; set; }
    }
}
