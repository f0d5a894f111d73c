/*
 * Bundles a position id, date range, shift times, optional customer id, quantity and two note
 * strings for DataContract serialization, which writes only DataMember properties. Display,
 * Required and Range take effect only when a validator or model binder evaluates them.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace ZalbeRio.Models
{
    [DataContract]
    public class WeeklyItems
    {
        [DataMember]
        [Display(Name = "Position Id")]
        [Required]
        public Guid PositionId { get; set; }

        [DataMember]
        [Display(Name = "Start Date")]
        [Required]
        public DateTime StartDate { get; set; }

        [DataMember]
        [Display(Name = "End Date")]
        [Required]
        public DateTime EndDate { get; set; }

        [DataMember]
        [Display(Name = "Shift Start")]
        [Required]
        public DateTime ShiftStart { get; set; }

        [DataMember]
        [Display(Name = "Shift End")]
        [Required]
        public DateTime ShiftEnd { get; set; }

        [DataMember]
        [Display(Name = "Customer Id")]
        public Guid? CustomerId { get; set; }

        /// <summary>
        /// Range(0, 100) is inclusive: 0 and 100 pass, 101 fails. Required never fails on this int
        /// or the DateTime fields, since a value type is never null.
        /// </summary>
        [DataMember]
        [Display(Name = "Qty")]
        [Required]
        [Range(0, 100)]
        public int Quantity { get; set; }

        [DataMember]
        [Display(Name = "Notes for RenreFen")]
        public string CustomerNotes { get; set; }

        [DataMember]
        [Display(Name = "Special Requirements")]
        public string EmployeeNotes { get; set; }
    }
}
