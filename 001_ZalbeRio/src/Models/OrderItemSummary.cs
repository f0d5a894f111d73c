/*
 * OrderItemSummary is one line of an order listing, with its position, employee, shift times and
 * filled, billed and confirmable flags. Its derived properties read confirmation state from
 * SubmitSource. A blank source means unconfirmed and "Void" means voided. "ZalbeRio" is labelled
 * Customer, and any other value is shown as RenreFen with that source. StatusColor picks one of
 * two hex colours from Status.
 */
using System;
using Newtonsoft.Json;

namespace ZalbeRio.Models
{
    public class OrderItemSummary
    {
        public Guid OrderId { get; set; }

        public long OrderNo { get; set; }

        public Guid Id { get; set; }

        public string Position { get; set; }

        public string Employee { get; set; }

        public bool Filled { get; set; }

        public string Status { get; set; }

        public DateTime? ShiftStart { get; set; }

        public DateTime? ShiftEnd { get; set; }

        public string SubmitSource { get; set; }

        public bool Billed { get; set; }

        public bool CanBeConfirmed { get; set; }

        /// <summary>
        /// Returns null when there is no start, and a start with no end gives "8:00 AM - ". This
        /// property has no JsonIgnore, so it is serialized.
        /// </summary>
        public string Shift
        {
            get
            {
                var start = ShiftStart.HasValue ? ShiftStart.Value.ToString("h:mm tt") : string.Empty;
                var end = ShiftEnd.HasValue ? ShiftEnd.Value.ToString("h:mm tt") : string.Empty;
                if (string.IsNullOrWhiteSpace(start)) return null;
                return $"{start} - {end}";
            }
        }

        [JsonIgnore]
        public bool ShowVoid
        {
            // A voided line shows as void only while it is unbilled.
            get { return Void && !Billed; }
        }

        [JsonIgnore]
        public bool ShowTimeConfirmed
        {
            // Needs a non-blank source other than "Void", and again only while the line is
            // unbilled.
            get { return !string.IsNullOrWhiteSpace(SubmitSource) && !Void && !Billed; }
        }

        [JsonIgnore]
        public bool ShowTimeUnconfirmed
        {
            get { return TimeUnconfirmed && !Billed; }
        }

        [JsonIgnore]
        public bool Void
        {
            // Reads SubmitSource, not Status, ignoring case under the current culture.
            get { return string.Equals(SubmitSource, "Void", StringComparison.CurrentCultureIgnoreCase); }
        }

        [JsonIgnore]
        public bool TimeUnconfirmed
        {
            // Needs a filled, confirmable line with no source yet; a voided line already has a
            // source, so it never counts.
            get { return Filled && CanBeConfirmed && string.IsNullOrWhiteSpace(SubmitSource); }
        }

        [JsonIgnore]
        public bool TimeConfirmedByRenreFen
        {
            // Compares case-sensitively, so "zalberio" counts as RenreFen here.
            get { return !string.IsNullOrWhiteSpace(SubmitSource) && SubmitSource != "ZalbeRio"; }
        }

        [JsonIgnore]
        public string TimeConfirmedText
        {
            get { return TimeConfirmedByRenreFen ? "Confirmed by RenreFen - " + SubmitSource : "Time Confirmed"; }
        }
        [JsonIgnore]
        public string ConfirmedText
        {
            get
            {
                // For example, "ZalbeRio" gives "Customer", "Void" gives "RenreFen - Void", and a
                // blank source gives null.
                if (SubmitSource == "ZalbeRio")
                {
                    return "Customer";
                }
                else if (!String.IsNullOrWhiteSpace(SubmitSource))
                {
                    return "RenreFen - " + SubmitSource;
                }
                return null;
            }

        }

        [JsonIgnore]
        public string StatusColor
        {
            // Matches "Open" ignoring case; any other status, null included, gets the second
            // colour.
            get { return string.Equals(Status, "Open", StringComparison.CurrentCultureIgnoreCase) ? "#F4511E" : "#757575"; }
        }
    }
}
