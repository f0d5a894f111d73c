// Part of the stand-in for Azure AD B2C: issues the unsigned id tokens (JWT) that the app sends as its
// bearer, and reads back who the caller of an API request is.
using System.Text;
using Newtonsoft.Json.Linq;

namespace ZalbeRio.Server
{
    public static class Tokens
    {
        /// <summary>
        /// header.payload.signature, base64url without padding. The signature part is a fixed word, not a
        /// signature: the app's IdentityService drops empty parts and wants exactly three.
        /// </summary>
        public static string Issue(UserRecord user, string policy)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var payload = new JObject
            {
                ["iss"] = "http://localhost:5080/b2c/",
                ["sub"] = user.Id.ToString(),
                ["oid"] = user.Id.ToString(),
                ["emails"] = new JArray(user.Email),
                ["given_name"] = user.GivenName,
                ["family_name"] = user.FamilyName,
                ["tfp"] = policy,
                ["iat"] = now,
                ["exp"] = now + 3600
            };

            if (user.LinkId != null)
            {
                payload["extension_SnapChefId"] = user.LinkId.Value.ToString();
                payload["extension_SnapUserType"] = user.Type;
            }

            var header = new JObject { ["alg"] = "none", ["typ"] = "JWT" };

            return Encode(header.ToString(Newtonsoft.Json.Formatting.None)) + "." + Encode(payload.ToString(Newtonsoft.Json.Formatting.None)) + "." + Encode("stand-in");
        }

        public static JObject Read(string token)
        {
            var parts = (token ?? string.Empty).Split('.');

            if (parts.Length < 2)
            {
                return null;
            }

            try
            {
                var text = parts[1].Replace('-', '+').Replace('_', '/');
                text = text.PadRight(text.Length + (4 - text.Length % 4) % 4, '=');
                return JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(text)));
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }

    /// <summary>
    /// The user of the bearer id token: the linked employee or customer id and the user type.
    /// </summary>
    public sealed class Caller
    {
        public UserRecord User;

        public Guid Id;

        public string Type;

        public string Email;

        public static Caller From(HttpContext http, Store store)
        {
            var header = http.Request.Headers.Authorization.ToString();

            if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var claims = Tokens.Read(header.Substring(7).Trim());

            if (claims == null)
            {
                return null;
            }

            var user = Guid.TryParse((string)(claims["oid"] ?? claims["sub"]), out var oid) ? store.User(oid) : null;
            var id = Guid.TryParse((string)claims["extension_SnapChefId"], out var chefId) ? chefId : user?.LinkId ?? Guid.Empty;

            return new Caller
            {
                User = user,
                Id = id,
                Type = (string)claims["extension_SnapUserType"] ?? user?.Type,
                Email = (string)claims["emails"]?.FirstOrDefault() ?? user?.Email
            };
        }
    }
}
