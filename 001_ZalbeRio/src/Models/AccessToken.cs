/*
 * Holds claims read from a JSON token payload, mapping snake_case and extension claim names onto
 * properties through Newtonsoft.Json attributes.
 */
using System;
using Newtonsoft.Json;

namespace ZalbeRio.Models
{
    public class AccessToken
    {
        [JsonProperty(PropertyName = "emails")]
        public string[] Emails { get; set; }

        [JsonProperty(PropertyName = "given_name")]
        public string GivenName { get; set; }

        [JsonProperty(PropertyName = "family_name")]
        public string FamilyName { get; set; }

        /// <summary>
        /// The extension_SnapChefId claim must deserialize as a Guid, or reading the token fails.
        /// </summary>
        [JsonProperty(PropertyName = "extension_SnapChefId")]
        public Guid SnapChefId { get; set; }

        [JsonProperty(PropertyName = "extension_SnapUserType")]
        public string SnapUserType { get; set; }
    }
}
