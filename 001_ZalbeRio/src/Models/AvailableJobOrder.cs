/*
 * Describes an open job order with its customer location and shift times. Two JSON-ignored
 * properties build display text: a city, state and zip line, and a shift summary whose hours come
 * from RoundTime.
 */
using System;
using Newtonsoft.Json;

namespace ZalbeRio.Models
{
    public class AvailableJobOrder
    {
        public Guid Id { get; set; }
		public DateTime NeededOn { get; set; }
        public string CustomerName { get; set; }
        public string CustomerAddress1 { get; set; }
        public string CustomerAddress2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public DateTime ShiftStart { get; set; }
        public DateTime ShiftEnd { get; set; }
        public string Position { get; set; }
        public string Description { get; set; }
        public string EmployeeNotes { get; set; }
        public bool Requested { get; set; }

        [JsonIgnore]
        public string CityStateZip
        {
            get
            {
                return City + ", " + State + " " + Zip;
            }
        }

        [JsonIgnore]
        public string Shift
        {
            get
            {
                // The "t" format is the culture's short time pattern; for 8:00 to 16:10 in en-US
                // this yields "8:00 AM - 4:10 PM (8.25 Hrs)".
                return ShiftStart.ToString("t") + " - " + ShiftEnd.ToString("t") + " (" + RoundTime(0).ToString("F2") + " Hrs)";
            }
        }

        private double RoundTime(double breakDuration = 0)
        {
            // Rounds to the nearest quarter hour by scaling by 4, rounding, and dividing back,
            // then subtracts the break. Ties go to the even quarter: 7.125 hours becomes 28.5,
            // rounds to 28, and gives 7.00. An end before the start gives negative hours.
            return Math.Round((this.ShiftEnd.Subtract(this.ShiftStart).TotalHours * 4), MidpointRounding.ToEven) / 4 - breakDuration;
        }
    }
}
