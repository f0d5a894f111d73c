/*
 * Request body for creating a user: the enabled flag, the names, a list of sign-in identities and
 * a password profile. Property names stay lower camel case so they serialize to the exact JSON
 * keys the directory expects.
 */
using System.Collections.Generic;

namespace ZalbeRio.Models
{
    /// <summary>
    /// Body of the user directory's create-user call; the names are the directory's own.
    /// </summary>
    public class SignUpUserModel
    {
        public bool accountEnabled { get; set; }
        public string displayName { get; set; }
        public string givenName { get; set; }
        public string surname { get; set; }
        /// <summary>
        /// Each entry pairs a sign-in type with the issuer and the id that issuer assigned.
        /// </summary>
        public List<Identity> identities { get; set; }
        public PasswordProfile passwordProfile { get; set; }

        public class Identity
        {
            public string signInType { get; set; }
            public string issuer { get; set; }
            public string issuerAssignedId { get; set; }
        }

        public class PasswordProfile
        {
            /// <summary>
            /// When true, the user must pick a new password at the next sign-in.
            /// </summary>
            public bool forceChangePasswordNextSignIn { get; set; }
            public string password { get; set; }
        }
    }
}
