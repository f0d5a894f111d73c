/*
 * JobOrder carries one job with customer and employee addresses, scheduled and actual times, punch
 * flags for the employee and a driver, and optional combined child orders. Its JsonIgnore
 * properties work out status flags from Status, Billed and CanBeConfirmed. They also build address
 * lines and shift strings, and two private helpers round the shift hours to the nearest quarter
 * hour. JobOrderAddress holds one address with optional coordinates.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalbeRio.Models
{
    public class JobOrder
    {
        public Guid Id { get; set; }
        public string Idd { get; set; }

        public Guid? Driver_id { get; set; }
        public string Driver_idd { get; set; }
        public DateTime NeededOn { get; set; }

        public string CustomerName { get; set; }

        public string CustomerAddress1 { get; set; }

        public string CustomerAddress2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public DateTime ShiftStart { get; set; }

        public DateTime ShiftEnd { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public double? Break { get; set; }

        public string Status { get; set; }

        public string Position { get; set; }

        public string EmployeeNotes { get; set; }

        public bool Billed { get; set; }

        public bool CanBeConfirmed { get; set; }

        public bool PunchedIn { get; set; }

        public bool PunchedOut { get; set; }

        public bool DriverPunchedIn { get; set; }

        public bool DriverPunchedOut { get; set; }

        public string EmployeeName { get; set; }

        public string EmployeeAddress { get; set; }

        public string EmployeeCity { get; set; }

        public string EmployeeState { get; set; }

        public string EmployeeZip { get; set; }

        public DateTime? DriverPuncInTime { get; set; }

        public DateTime? DriverPuncOutTime { get; set; }

        public DateTime? DriverReturnPuncInTime { get; set; }

        public DateTime? DriverReturnPuncOutTime { get; set; }

        public bool DriverReturnPunchedIn { get; set; }

        public bool DriverReturnPunchedOut { get; set; }

        public bool IsReturn { get; set; }

        public List<JobOrderAddress> Addresses { get; set; }

        public bool IsCombineOrder { get; set; }

        public List<JobOrder> CombineItemList { get; set; }

        public string PickupAddress { get; set; }

        public Guid PickupAddressId { get; set; }

        /// <summary>
        /// Starts as an empty string rather than null, so an order built in code or read from JSON
        /// without this field reads as empty.
        /// </summary>
        public string DropoffAddress { get; set; } = "";

        public Guid? RetuenDriverId { get; set; }

        public bool IsAutoCombine { get; set; }

        public bool IsApprove { get; set; }

        public bool IsPickupAddress { get; set; }

        public bool IsPickorReturn { get; set; }

        public string TripTo { get; set; }
        public string TripFrom { get; set; }
        public string VehicleTo { get; set; }
        public string DriverNotesFrom { get; set; }
        public string DriverNotesTo { get; set; }
        public string VehicleFrom { get; set; }

        /// <summary>
        /// JsonIgnore keeps this and the other derived properties out of Newtonsoft serialization,
        /// so they are only computed on read. This one needs a confirmed status that is neither
        /// billed nor void.
        /// </summary>
        [JsonIgnore]
        public bool ShowConfirmed
        {
            get { return IsConfirmed && !Billed && !IsVoid; }
        }

        [JsonIgnore]
        public bool ShowUnconfirmed
        {
            // True only while Status is null, empty or whitespace and CanBeConfirmed is set, so it
            // never holds together with IsConfirmed.
            get { return string.IsNullOrWhiteSpace(Status) && CanBeConfirmed; }
        }

        [JsonIgnore]
        public bool IsConfirmed
        {
            // Any non-blank Status other than "Void" counts as confirmed; the text itself is not
            // checked further.
            get { return !string.IsNullOrWhiteSpace(Status) && !IsVoid; }
        }

        [JsonIgnore]
        public bool IsVoid
        {
            // Compares ignoring case under the current culture, so "Void", "VOID" and "void" all
            // match; a null Status gives false.
            get { return string.Equals(Status, "Void", StringComparison.CurrentCultureIgnoreCase); }
        }

        [JsonIgnore]
        public string CityStateZip
        {
            // Null parts format as empty text, so a job with no city, state or zip shows ",  "
            // rather than failing.
            get { return $"{City}, {State} {Zip}"; }
        }

        [JsonIgnore]
        public string ECityStateZip
        {
            get { return $"{EmployeeCity}, {EmployeeState} {EmployeeZip}"; }
        }

        [JsonIgnore]
        public string Shift
        {
            // Shows the actual start and end as culture short times plus worked hours: the actual
            // span rounded to a quarter hour, minus Break (null taken as 0), printed with two
            // decimals. For example, 8:00 to 16:30 with Break 0.5 gives 8.50 - 0.50 = 8.00 Hrs;
            // Break 0.3 is not rounded, so the result is 8.20.
            get { return StartTime.ToString("t") + " - " + EndTime.ToString("t") + " (" + RoundActualTime(Break ?? default(double)).ToString("F2") + " Hrs)"; }
        }

        [JsonIgnore]
        public string ScheduledShift
        {
            // Calls the helper with no break, so Break is not taken off here, unlike in Shift.
            get { return ShiftStart.ToString("t") + " - " + ShiftEnd.ToString("t") + " (" + RoundScheduledTime().ToString("F2") + " Hrs)"; }
        }

        [JsonIgnore]
        public string BreakString
        {
            // Uses default double formatting, so 0.5 shows as "0.5 Hrs" in a dot-decimal culture
            // and a null Break shows as "0 Hrs".
            get { return $"{(Break ?? default(double))} Hrs"; }
        }

        /// <summary>
        /// Scales the span by 4, rounds, and divides back to get quarter hours. Ties go to even, so
        /// 8h07m30s (32.5 quarters) gives 8.00 while 8h22m30s (33.5 quarters) gives 8.50. The break
        /// is taken off after rounding, and an end before the start gives a negative result.
        /// </summary>
        private double RoundScheduledTime(double breakDuration = 0)
        {
            return Math.Round((ShiftEnd - ShiftStart).TotalHours * 4, MidpointRounding.ToEven) / 4 - breakDuration;
        }

        private double RoundActualTime(double breakDuration = 0)
        {
            // Same quarter-hour rounding as RoundScheduledTime, applied to the span from StartTime
            // to EndTime.
            return Math.Round((EndTime - StartTime).TotalHours * 4, MidpointRounding.ToEven) / 4 - breakDuration;
        }
    }

    public class JobOrderAddress
    {
        public string Address1 { get; set; }

        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }

        public double? Latitude { get; set; }
        public double? Longitude { get; set; }

        public bool IsPrimary { get; set; }

        [JsonIgnore]
        public string CityStateZip
        {
            get { return City + ", " + State + " " + ZipCode; }
        }

        [JsonIgnore]
        public bool HasLatLong
        {
            // True only when both coordinates are present; one without the other counts as
            // missing.
            get { return Latitude.HasValue && Longitude.HasValue; }
        }
    }
}
