/*
 * Describes one shift of a new order: start, end and position, plus optional notes. [Required] on
 * a DateTime never fails, because a value type is never null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalbeRio.Models
{
    public class CreateShiftModel
    {
        [Required]
        public DateTime ShiftStart { get; set; }

        [Required]
        public DateTime ShiftEnd { get; set; }

        [Required]
        public PositionModel Position { get; set; }

        public string CustomerNotes { get; set; }

        public string EmployeeNotes { get; set; }
    }
}
