/*
 * Holds the signed-in user's profile in memory. SetClaims decodes the JWT payload and copies the
 * name, emails, id and user type, and SetSelf attaches the employee record. Clear resets all of
 * it. Employee and customer checks compare the stored type code, and active or pending status is
 * read only for employees with a loaded record.
 */
using Newtonsoft.Json;
using ZalbeRio.Abstractions;
using ZalbeRio.Models;
using System;
using System.Text;

namespace ZalbeRio.Services
{
    public class IdentityService : IIdentityService
    {
        // Do Not Localize
        public string EmployeeType => "e";

        // Do Not Localize
        public string CustomerType => "c";

        public string FirstName { get; private set; }

        public string LastName { get; private set; }

        public string[] EmailAddresses { get; private set; } = new string[0];

        public Guid Id { get; private set; }

        public string UserType { get; private set; }

        public bool IsCustomer => this.UserType == this.CustomerType;

        public bool IsEmployee => this.UserType == this.EmployeeType;

        /// <summary>
        /// False for customers, for unknown or cleared types, and while no employee record is set.
        /// </summary>
        public bool IsActive => this.IsEmployee ? (this.EmployeeSelf?.Active ?? false) : false;

        public bool IsPending => this.IsEmployee ? (this.EmployeeSelf?.Pending ?? false) : false;

        public EmployeeSelf EmployeeSelf { get; private set; }

        public void SetSelf(EmployeeSelf self)
        {
            this.EmployeeSelf = self;
        }

        public void SetClaims(string token)
        {
            // Only the middle, payload part of the token is read; GetJWT returns null when the
            // token does not split into exactly three parts.
            var jwt = this.GetJWT(token);

            var accessToken = JsonConvert.DeserializeObject<AccessToken>(jwt);

            this.EmailAddresses = accessToken.Emails;
            this.FirstName = accessToken.GivenName;
            this.LastName = accessToken.FamilyName;
            this.Id = accessToken.SnapChefId;
            this.UserType = accessToken.SnapUserType;
        }

        private string GetJWT(string token)
        {
            // Empty segments are dropped before counting, so "a..b" yields two parts and is
            // rejected.
            var split = token.Split(".".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if (split == null || split.Length != 3)
                return null;

            var jwtEncoded = split[1];

            byte[] data = this.Base64UrlDecode(jwtEncoded);
            if (data == null || data.Length == 0)
                return null;

            return Encoding.UTF8.GetString(data, 0, data.Length);
        }

        private byte[] Base64UrlDecode(string input)
        {
            var output = input;
            output = output.Replace('-', '+');
            output = output.Replace('_', '/');

            // Restores the padding that base64url leaves off: length 6 gets "==" to reach 8, and
            // length 7 gets "=". A remainder of 1 can never be valid and throws.
            switch (output.Length % 4)
            {
                case 0: break;
                case 2: output += "=="; break;
                case 3: output += "="; break;
                default: throw new Exception("Illegal base64url string!");
            }

            return Convert.FromBase64String(output);
        }

        public void Clear()
        {
            // Becomes null here, unlike its initial empty array, so readers after Clear must
            // handle null.
            this.EmailAddresses = null;
            this.FirstName = null;
            this.LastName = null;
            // Guid.Empty stands for no user, since a Guid can't be null.
            this.Id = Guid.Empty;
            this.UserType = null;
            this.EmployeeSelf = null;
        }
    }
}
