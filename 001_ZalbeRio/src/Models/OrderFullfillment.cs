/*
 * OrderFullfillment is one fulfillment line of an order, with a position, an optional employee,
 * scheduled and recorded times, a break and notes. Its JsonIgnore properties compute quarter-hour
 * rounded hours and display text on read. TimeConfirmed writes or clears TimeRecord, which the
 * overdue check also reads.
 */
using System;
using Newtonsoft.Json;

namespace ZalbeRio.Models
{
    public class OrderFullfillment
    {
        public Guid Id { get; set; }

        public DateTime? ShiftStart { get; set; }

        public DateTime? ShiftEnd { get; set; }

        public string Position { get; set; }

        public Guid? PositionId { get; set; }

        public string Status { get; set; }

        public Guid? EmployeeId { get; set; }

        public string Employee { get; set; }

        public DateTime? TimeIn { get; set; }

        public DateTime? TimeOut { get; set; }

        public string TimeRecord { get; set; }

        public Guid OrderId { get; set; }

        public double? BreakDuration { get; set; }

        public string Comments { get; set; }

        public string CustomerNotes { get; set; }

        public string EmployeeNotes { get; set; }

        public string SubmitSource { get; set; }

        public long OrderNo { get; set; }

        [JsonIgnore]
        public double ShiftHours => TimeOut.HasValue && TimeIn.HasValue ? Math.Round((TimeOut.Value - TimeIn.Value).TotalHours * 4, MidpointRounding.ToEven) / 4 : 0;

        [JsonIgnore]
        public double TotalHours
        {
            get
            {
                var shiftHours = ShiftHours;
                // A missing time, or a zero or negative span, returns 0 before the break is
                // considered.
                if (shiftHours <= 0) return 0;
                var breakDuration = BreakDuration ?? default(double);
                // The break comes off the raw span before rounding. With 8:00 to 16:40 and a 0.5
                // break: round((8.667 - 0.5) * 4) / 4 = 33 / 4 = 8.25. A break above the rounded
                // ShiftHours returns 0.
                return breakDuration > ShiftHours ? 0 : Math.Round(((TimeOut.Value - TimeIn.Value).TotalHours - breakDuration) * 4, MidpointRounding.ToEven) / 4;
            }
        }

        [JsonIgnore]
        public bool TimeConfirmed
        {
            // Any non-blank TimeRecord reads as confirmed, whatever text it holds.
            get { return !string.IsNullOrWhiteSpace(TimeRecord); }
            // True stores the fixed text "ZalbeRio"; false sets null, which also wipes any earlier
            // record.
            set
            {
                if (value)
                    TimeRecord = "ZalbeRio";
                else
                    TimeRecord = null;
            }
        }

        [JsonIgnore]
        public bool TimeRecordOverdue
        {
            get
            {
                // Read against the local clock on each access. It becomes true once ShiftEnd has
                // passed with no TimeRecord and an employee set.
                return ShiftEnd.HasValue && DateTime.Now > ShiftEnd.Value && string.IsNullOrWhiteSpace(TimeRecord) && !string.IsNullOrWhiteSpace(Employee);
            }
        }

        [JsonIgnore]
        public string Shift
        {
            get
            {
                var timeInTime = string.Empty;
                var timeOutTime = string.Empty;
                // Recorded times are used only when both exist; otherwise the schedule is shown,
                // and a missing end leaves that side blank.
                if (TimeIn.HasValue && TimeOut.HasValue)
                {
                    timeInTime = TimeIn.HasValue ? TimeIn.Value.ToString("h:mm tt") : string.Empty;
                    timeOutTime = TimeOut.HasValue ? TimeOut.Value.ToString("h:mm tt") : string.Empty;
                }
                else
                {
                    timeInTime = ShiftStart.HasValue ? ShiftStart.Value.ToString("h:mm tt") : string.Empty;
                    timeOutTime = ShiftEnd.HasValue ? ShiftEnd.Value.ToString("h:mm tt") : string.Empty;
                }
                return $"{timeInTime} - {timeOutTime}";
            }
        }

        [JsonIgnore]
        public string ShiftTime
        {
            get
            {
                // For example, "0.50 hrs break | 8.25 hrs worked".
                return $"{BreakDuration ?? default(double):0.00} hrs break | {TotalHours:0.00} hrs worked";
            }
        }

        [JsonIgnore]
        public string Time
        {
            get
            {
                // Shows recorded times only, with no fallback to the schedule; if neither is set
                // it gives " - ".
                var timeInTime = TimeIn.HasValue ? TimeIn.Value.ToString("h:mm tt") : string.Empty;
                var timeOutTime = TimeOut.HasValue ? TimeOut.Value.ToString("h:mm tt") : string.Empty;
                return $"{timeInTime} - {timeOutTime}";
            }
        }

        /// <summary>
        /// Exact, case-sensitive match; "filled" gives false.
        /// </summary>
        [JsonIgnore]
        public bool Filled => Status == "Filled";

        [JsonIgnore]
        public bool Canceled => Status == "Canceled";
    }
}
