// Part of the stand-in for the back end's outside services: Azure AD B2C sign-in (/b2c), Microsoft Graph
// users and its token endpoint (/graph), Twilio Verify (/twilio) and the maps geocoder (/geocode).
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using ZalbeRio.Models;

namespace ZalbeRio.Server
{
    public static class SignInEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            void Post(string pattern, Func<Call, IResult> handler)
            {
                app.MapPost(pattern, async (HttpContext http) =>
                {
                    var call = await Call.Create(http, store);

                    lock (store)
                    {
                        return handler(call);
                    }
                });
            }

            void Get(string pattern, Func<Call, IResult> handler)
            {
                app.MapGet(pattern, async (HttpContext http) =>
                {
                    var call = await Call.Create(http, store);

                    lock (store)
                    {
                        return handler(call);
                    }
                });
            }

            // B2C: the MSAL stand-in posts the email and password typed on its sign-in page.
            Post("/b2c/{policy}/token", c =>
            {
                var body = c.Read<JObject>() ?? new JObject();
                var policy = c.Route("policy");
                var password = (string)body.GetValue("password", StringComparison.OrdinalIgnoreCase);
                var user = c.Store.UserByEmail((string)body.GetValue("email", StringComparison.OrdinalIgnoreCase));

                if (user == null)
                {
                    return Denied("We can't seem to find your account.");
                }

                if (policy.Contains("PasswordReset", StringComparison.OrdinalIgnoreCase))
                {
                    if (string.IsNullOrEmpty(password))
                    {
                        return Denied("Please enter a new password.");
                    }

                    user.Password = password;
                }
                else if (user.Password != password)
                {
                    return Denied("Your password is incorrect.");
                }

                if (!user.Enabled)
                {
                    return Denied("Your account has been disabled.");
                }

                return Json.Send(new { id_token = Tokens.Issue(user, policy), object_id = user.Id.ToString() });
            });

            Post("/b2c/{policy}/refresh", c =>
            {
                var claims = Tokens.Read((string)c.Read<JObject>()?.GetValue("id_token", StringComparison.OrdinalIgnoreCase));
                var user = Guid.TryParse((string)claims?["oid"], out var oid) ? c.Store.User(oid) : null;

                if (user == null || !user.Enabled)
                {
                    return Json.Send(new { error = "invalid_grant" }, 400);
                }

                return Json.Send(new { id_token = Tokens.Issue(user, c.Route("policy")), object_id = user.Id.ToString() });
            });

            // Graph: the app's client-credentials token, then user creation and lookup.
            Post("/graph/token", c => Json.Send(new { access_token = "graph-" + Guid.NewGuid().ToString("N"), token_type = "Bearer", expires_in = 3599 }));

            Post("/graph/v1.0/users", c =>
            {
                var model = c.Read<SignUpUserModel>();
                var email = model?.identities?.FirstOrDefault()?.issuerAssignedId;
                var password = model?.passwordProfile?.password;

                if (!HasBearer(c))
                {
                    return GraphError(401, "InvalidAuthenticationToken", "Access token is empty.");
                }

                // Only the email and password are checked here. Real Graph also rejects a new user
                // without a displayName, or with a password that fails its complexity rules.
                if (string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty(password))
                {
                    return GraphError(400, "Request_BadRequest", "The identities and passwordProfile.password properties are required.");
                }

                if (c.Store.UserByEmail(email) != null)
                {
                    return GraphError(400, "Request_BadRequest", "Another object with the same value for property identities already exists.");
                }

                var user = new UserRecord { Id = Guid.NewGuid(), Email = email.Trim(), Password = password, GivenName = model.givenName, FamilyName = model.surname, Enabled = model.accountEnabled };
                c.Store.Users.Add(user);
                c.Store.LinkPending(user);

                return Json.Send(new { id = user.Id.ToString(), displayName = model.displayName, givenName = model.givenName, surname = model.surname, accountEnabled = user.Enabled }, 201);
            });

            Get("/graph/v1.0/users", c =>
            {
                if (!HasBearer(c))
                {
                    return GraphError(401, "InvalidAuthenticationToken", "Access token is empty.");
                }

                var match = Regex.Match(c.Query("$filter") ?? string.Empty, @"issuerAssignedId eq '((?:[^']|'')*)'");
                // The pattern reads only the issuerAssignedId value and ignores any issuer clause.
                // Without a match, every user comes back in one response, whereas Graph splits a
                // long user list into pages.
                var users = match.Success ? c.Store.Users.Where(u => Store.SameEmail(u.Email, match.Groups[1].Value.Replace("''", "'"))) : c.Store.Users;

                return Json.Send(new { value = users.Select(u => new { id = u.Id.ToString() }) });
            });

            // Twilio Verify: a code is "texted" to the number; the phone's sms command reads /twilio/sms.
            Post("/twilio/v2/Services/{sid}/Verifications", c =>
            {
                var to = c.Field("To");

                // Any non-blank To is accepted. Real Twilio Verify rejects a number it cannot
                // treat as valid, with error 60200.
                if (string.IsNullOrWhiteSpace(to))
                {
                    return TwilioError(400, 60200, "Invalid parameter `To`: ");
                }

                var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
                var verification = new Verification { Sid = "VE" + Guid.NewGuid().ToString("N"), ServiceSid = c.Route("sid"), To = to, Channel = c.Field("Channel") ?? "sms", Code = code, Status = "pending", Created = DateTime.UtcNow };

                c.Store.Verifications.RemoveAll(v => v.To == to && v.Status == "pending");
                c.Store.Verifications.Add(verification);
                c.Store.Texts.Add(new SmsText { To = to, Body = $"Your ZalbeRio verification code is: {code}", Time = Clock.Now });

                return Json.Send(Resource(verification, true), 201);
            });

            Post("/twilio/v2/Services/{sid}/VerificationCheck", c =>
            {
                var to = c.Field("To");
                var verification = c.Store.Verifications.LastOrDefault(v => v.ServiceSid == c.Route("sid") && v.Status == "pending" && (v.To == to || v.Sid == c.Field("VerificationSid")));

                if (verification == null)
                {
                    return TwilioError(404, 20404, $"The requested resource /Services/{c.Route("sid")}/VerificationCheck was not found");
                }

                // A pending verification here never expires and takes any number of wrong codes.
                // Real Twilio Verify expires it after ten minutes and ends checking after five
                // failed attempts.
                if (verification.Code == c.Field("Code"))
                {
                    verification.Status = "approved";
                }

                return Json.Send(Resource(verification, false));
            });

            Get("/twilio/sms", c =>
            {
                var to = Digits(c.Query("to"));

                return Json.Send(c.Store.Texts.Where(t => to.Length == 0 || Digits(t.To).EndsWith(to) || to.EndsWith(Digits(t.To))).ToList());
            });

            // Maps geocoder: the coordinates of the addresses the store holds.
            Get("/geocode", c =>
            {
                var query = Words(c.Query("address"));
                var found = c.Store.Sites
                    .Where(s => query.Length > 0 && s.Latitude != null && s.Longitude != null && Words(s.Address1).Length > 0)
                    .Where(s => query.Contains(Words(s.Address1)) || Words(s.FullAddress).Contains(query))
                    .Select(s => new { s.Latitude, s.Longitude })
                    .Distinct();

                return Json.Send(found.ToList());
            });
        }

        private static IResult Denied(string description)
        {
            return Json.Send(new { error = "invalid_grant", error_description = description }, 401);
        }

        private static bool HasBearer(Call c)
        {
            // Any Authorization header that starts with "Bearer " passes, whatever token follows.
            // Real Microsoft Graph validates the access token and answers an invalid one with 401.
            return c.Http.Request.Headers.Authorization.ToString().StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase);
        }

        private static IResult GraphError(int status, string code, string message)
        {
            return Json.Send(new { error = new { code, message } }, status);
        }

        private static IResult TwilioError(int status, int code, string message)
        {
            return Json.Send(new { code, message, more_info = $"https://www.twilio.com/docs/errors/{code}", status }, status);
        }

        /// <summary>
        /// A Verification (or VerificationCheck) resource in Twilio's own snake_case JSON.
        /// </summary>
        private static object Resource(Verification v, bool created)
        {
            var time = v.Created.ToString("yyyy-MM-ddTHH:mm:ssZ");
            // account_sid is a fixed value here. Real Twilio returns the SID of the account that
            // made the request.
            var resource = new Dictionary<string, object>
            {
                ["sid"] = v.Sid,
                ["service_sid"] = v.ServiceSid,
                ["account_sid"] = "AC00000000000000000000000000000000",
                ["to"] = v.To,
                ["channel"] = v.Channel,
                ["status"] = v.Status,
                ["valid"] = v.Status == "approved",
                ["amount"] = null,
                ["payee"] = null,
                ["date_created"] = time,
                ["date_updated"] = time,
                ["url"] = $"https://verify.twilio.com/v2/Services/{v.ServiceSid}/Verifications/{v.Sid}"
            };

            if (created)
            {
                resource["lookup"] = new { carrier = (object)null };
                resource["send_code_attempts"] = new[] { new { attempt_sid = "VL" + v.Sid.Substring(2), channel = v.Channel, time } };
            }
            else
            {
                resource["sna_attempts_error_codes"] = Array.Empty<object>();
            }

            return resource;
        }

        private static string Digits(string text) => new string((text ?? string.Empty).Where(char.IsDigit).ToArray());

        private static string Words(string text) => Regex.Replace((text ?? string.Empty).ToLowerInvariant(), "[^a-z0-9]+", " ").Trim();
    }
}
