/*
 * A profile reply: the user's id, name, contact details, status and postal address, on top of what
 * HttpResponse carries.
 */
using System;
using System.Collections.Generic;

namespace ZalbeRio.Models
{
    public class ProfileResponse : HttpResponse
    {
        public Guid UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string DayPhone { get; set; }
        public string EveningPhone { get; set; }
        public string EmployeeNo { get; set; }
        public string Status { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
        /// <summary>
        /// Json.NET falls back to a case-insensitive name match, so a JSON key "states" or "States"
        /// fills this list.
        /// </summary>
        public List<string> states { get; set; }
    }
}
