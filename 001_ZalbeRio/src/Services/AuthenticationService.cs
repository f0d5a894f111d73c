/*
 * Signs users in through MSAL against a B2C authority and keeps the session's identity claims in
 * the identity service. It also creates new accounts through the Microsoft Graph users endpoint.
 * GetTokenAsync and GetTokenSilentAsync both run only when connected and serialize on one async
 * lock, so only one token acquisition works the MSAL cache at a time, and each token obtained is
 * pushed into SetClaims. SignUpAsync first fetches an app-only Graph token with
 * GetGraphAccessToken, then posts the user. Logout and failed interactive sign-ins clear the
 * claims and remove every cached account.
 */
using Microsoft.Identity.Client;
using Newtonsoft.Json.Linq;
using ZalbeRio.Abstractions;
using ZalbeRio.Extensions;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using Nito.AsyncEx;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;

namespace ZalbeRio.Services
{
    public class AuthenticationService : IAuthenticationService
    {
        /// <summary>
        /// Built once in the constructor; every token call and cache removal in this class goes
        /// through this one client and its cache.
        /// </summary>
        private readonly IPublicClientApplication authenticationClient;

        private readonly string authority;
        private readonly string clientId;
        // Do Not Localize
        private readonly string policy;
        /// <summary>
        /// Scopes sent with every token request; only the ID token is read from the results.
        /// </summary>
        private readonly string[] scopes;
        /// <summary>
        /// These authorities are plain concatenations of Authority and a policy name with no
        /// separator added, so Authority must already end where the policy name is appended.
        /// </summary>
        private readonly string authorityAndPolicy;
        private readonly string authorityAndPasswordResetPolicy;
        private readonly string authorityAndSignUpPolicy;
        private readonly string graphUri;
        private readonly string graphTokenUri;
        /// <summary>
        /// Serializes GetTokenAsync and GetTokenSilentAsync. AsyncLock is not reentrant, so code
        /// run inside the lock must not call either method again.
        /// </summary>
        private readonly AsyncLock tokenLock = new AsyncLock();

        private readonly App app;
        private readonly IIdentityService identityService;
        private readonly IConnectivityService connectivityService;

        public AuthenticationService(App app , IConfigOptions options, IIdentityService identityService, IConnectivityService connectivityService)
        {
            this.app = app;
            this.identityService = identityService;
            this.connectivityService = connectivityService;

            this.authority = options.Authority;
            this.clientId = options.ClientId;
            this.policy = options.Policy;
            this.scopes = new[] { "email" };
            this.authorityAndPolicy = authority + policy;
            this.authorityAndPasswordResetPolicy = authority + options.PasswordResetPolicy;
            this.authorityAndSignUpPolicy = authority + options.SignUpPolicy;
            this.graphUri = options.GraphUri;
            this.graphTokenUri = options.GraphTokenUri;

            // The builder's default B2C authority is the sign-in policy; the token calls below
            // name their authority explicitly or rely on this default.
            authenticationClient = PublicClientApplicationBuilder.Create(clientId)
                                                                 .WithB2CAuthority(authorityAndPolicy)
                                                                 .WithRedirectUri(options.RedirectUri)
                                                                 .WithIosKeychainSecurityGroup("com.microsoft.adalcache")
                                                                 .Build();
        }




        /// <summary>
        /// Creates an enabled account with an email sign-in identity and the given password, with
        /// display name "fn ln". It reports the outcome as a string instead of throwing. Any 2xx
        /// gives "Created", and 400 gives "Bad request: " plus the body. 404 and other statuses
        /// give fixed texts, and "Exception" comes back if anything throws, including a failed
        /// Graph token request.
        /// </summary>
        public async Task<string> SignUpAsync(string fn, string ln, string em, string pw)
        {
            try
            {
                // Create the HTTP POST request to the Microsoft Graph API
                var postData = new SignUpUserModel()
                {
                    accountEnabled = true,
                    displayName = fn + " " + ln,
                    givenName = fn,
                    surname = ln,
                    identities = new System.Collections.Generic.List<SignUpUserModel.Identity>()
                {
                    new SignUpUserModel.Identity {  signInType="emailAddress" , issuer="tenant.example", issuerAssignedId=em}
                },
                    passwordProfile = new SignUpUserModel.PasswordProfile() { forceChangePasswordNextSignIn = false, password = pw }
                };

                // Serialize the data to JSON
                string jsonBody = JsonSerializer.Serialize(postData);

                // Create an instance of HttpClient
                using HttpClient client = new HttpClient();

                // Create a new HTTP POST request to the /users endpoint
                using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, graphUri + "v1.0/users");

                // Fetched on every call with no caching; a non-success token response throws
                // inside GetGraphAccessToken and ends in the "Exception" result.
                var graphToken = await GetGraphAccessToken();

                // Add the access token and other headers to the request
                string token = JObject.Parse(graphToken)["access_token"].ToString();
                // The bearer value is the access_token field of the raw token JSON; if that field
                // is missing, ToString on the null throws and the catch below returns "Exception".
                request.Headers.Add("Authorization", "Bearer " + token);

                // Set the request content
                StringContent content = new StringContent(jsonBody, Encoding.UTF8, "application/json");
                request.Content = content;

                // Send the request and get the response
                using HttpResponseMessage response = await client.SendAsync(request);

                // Check the response and handle any errors
                if (response.IsSuccessStatusCode)
                {
                    // The request was successful, process the response
                    return "Created";
                }
                else
                {
                    // The request failed, handle the error
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        // Handle the case where the resource was not found
                        return "Resource not found";
                    }
                    else if (response.StatusCode == HttpStatusCode.BadRequest)
                    {
                        // Handle the case where the request was malformed
                        var error = await response.Content.ReadAsStringAsync();
                        return $"Bad request: {error}";
                    }
                    else
                    {
                        // Handle other error cases
                        return "Unexpected response";
                    }
                }

            }
            catch (Exception ex)
            {
                // Handle any exceptions
                return "Exception";
            }

        }

        /// <summary>
        /// Sends an OAuth client-credentials request to the configured token endpoint for the Graph
        /// default scope. It returns the raw JSON body unparsed, so callers pick out access_token
        /// themselves.
        /// </summary>
        public async Task<string> GetGraphAccessToken()
        {
            // Create an instance of HttpClient
            using HttpClient client = new HttpClient();

            // Create a new HTTP POST request to the /token endpoint
            using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, graphTokenUri);

            // Set the request parameters
            string clientId = "<graph-client-id>";
            string clientSecret = "<graph-client-secret>";
            string scope = "https://graph.microsoft.com/.default";
            string grantType = "client_credentials";

            // Set the request content
            var content = new FormUrlEncodedContent(new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>()
            {
                new System.Collections.Generic.KeyValuePair<string, string>("grant_type", grantType),
                new System.Collections.Generic.KeyValuePair<string, string>("client_id", clientId),
                new System.Collections.Generic.KeyValuePair<string, string>("client_secret", clientSecret),
                new System.Collections.Generic.KeyValuePair<string, string>("scope", scope)
            });
            // Parameters go in a form-url-encoded body, the format the token endpoint reads for
            // this grant.
            request.Content = content;

            // Send the request and get the response
            using HttpResponseMessage response = await client.SendAsync(request);
            // An error status throws here rather than coming back as a token without access_token.
            response.EnsureSuccessStatusCode();

            // Read the response as a string
            string responseString = await response.Content.ReadAsStringAsync();

            // Return the response string
            return responseString;

        }

        /// <summary>
        /// Tries a silent token for the policy's cached account first, then an interactive sign-in
        /// in an embedded web view. If that fails with a service error containing AADB2C90118, it
        /// runs an interactive flow on the password-reset policy and then logs out, so the token
        /// stays null. With no token it clears the cache and the claims. If a main page exists, it
        /// then alerts and navigates to the unauthenticated home. Either way null is returned, as
        /// it is when offline.
        /// </summary>
        public async Task<string> GetTokenAsync()
        {
            return await this.connectivityService.ExecuteIfConnected(async () =>
            {
                using (await tokenLock.LockAsync())
                {
                    string token = null;

                    var accounts = await authenticationClient.GetAccountsAsync();

                    // With no cached accounts the silent attempt is skipped, and any silent
                    // failure just leaves token null for the interactive path.
                    if (accounts.Any())
                    {
                        try
                        {
                            token = (await authenticationClient.AcquireTokenSilent(scopes, GetUserByPolicy(accounts, policy))
                                                               .WithB2CAuthority(authorityAndPolicy)
                                                               .ExecuteAsync())
                                                               .IdToken;
                        }
                        catch (Exception)
                        {

                        }
                    }

                    if (string.IsNullOrWhiteSpace(token))
                    {
                        try
                        {
                            // GetUserByPolicy may pass null here when no cached account matches
                            // the policy.
                            var authResult = await authenticationClient.AcquireTokenInteractive(scopes)
                                                                       .WithAccount(GetUserByPolicy(accounts, policy))
                                                                       .WithParentActivityOrWindow(app.UiParent)
                                                                       .WithUseEmbeddedWebView(true)
                                                                       .ExecuteAsync();

                            token = authResult.IdToken;
                        }
                        catch (MsalServiceException serviceEx)
                        {
                            if (serviceEx.Message.Contains("AADB2C90118"))
                            {
                                try
                                {
                                    await authenticationClient.AcquireTokenInteractive(scopes)
                                                              .WithPrompt(Prompt.SelectAccount)
                                                              .WithB2CAuthority(authorityAndPasswordResetPolicy)
                                                              .WithParentActivityOrWindow(app.UiParent)
                                                              .WithUseEmbeddedWebView(true)
                                                              .ExecuteAsync();

                                    // After the reset flow the claims and every cached account are
                                    // removed; token is still null, so the failure handling below
                                    // runs too.
                                    await this.Logout();
                                }
                                catch (Exception)
                                {

                                }
                            }
                        }
                        catch (Exception ex)
                        {

                        }

                        if (string.IsNullOrWhiteSpace(token))
                        {
                            await this.RemoveCachedAccounts();
                            this.identityService.Clear();

                            // MainPage is null early in startup; then there is no alert or
                            // navigation, and the method falls through to return null.
                            if (Application.Current.MainPage != null)
                            {
                                await Application.Current.MainPage.DisplayAlert(TextResources.Alert_Title_Error, "Could not log in with current user.", TextResources.OK);
                                this.app.GoToUnauthenticatedHome();

                                return null;
                            }
                            else
                            {
                                // Silently ignore -_mainPage isn't available until later in the startup process
                            }
                        }
                    }

                    // Claims are refreshed from the ID token on every successful call, silent or
                    // interactive.
                    if (token != null)
                    {
                        this.identityService.SetClaims(token);
                    }

                    return token;
                }
            });
        }

        /// <summary>
        /// Like GetTokenAsync but never prompts. It returns null when no account matches, the
        /// silent call fails, or the device is offline, and it leaves the claims untouched on
        /// failure.
        /// </summary>
        public async Task<string> GetTokenSilentAsync()
        {
            return await this.connectivityService.ExecuteIfConnected(async () =>
            {
                using (await tokenLock.LockAsync())
                {
                    var accounts = await authenticationClient.GetAccountsAsync();

                    try
                    {
                        var token = (await this.authenticationClient.AcquireTokenSilent(scopes, GetUserByPolicy(accounts, policy))
                                                                   .WithB2CAuthority(authorityAndPolicy)
                                                                   .ExecuteAsync()).IdToken;

                        this.identityService.SetClaims(token);

                        return token;
                    }
                    catch (Exception)
                    {

                        return null;
                    }
                }
            });
        }

        /// <summary>
        /// Claims are cleared before the cache is touched, so they are gone even if removal fails.
        /// The result is false only when removal throws, after the error is written to the debug
        /// console.
        /// </summary>
        public async Task<bool> Logout()
        {
            this.identityService.Clear();

            try
            {
                await this.RemoveCachedAccounts();

                return true;
            }
            catch (Exception ex)
            {


                ex.WriteFormattedMessageToDebugConsole(this);

                return false;
            }
        }

        /// <summary>
        /// Removes every account MSAL has cached, across all policies, not only the one
        /// GetUserByPolicy would pick.
        /// </summary>
        private async Task RemoveCachedAccounts()
        {
            var accounts = await authenticationClient.GetAccountsAsync();

            foreach (var account in accounts)
            {
                await authenticationClient.RemoveAsync(account);
            }
        }

        /// <summary>
        /// Picks the first account whose home object id ends with the lower-cased policy name.
        /// Policy "B2C_1_SignIn" matches an id ending in "b2c_1_signin". The id side is compared
        /// case-sensitively, and null is returned when no account matches.
        /// </summary>
        private IAccount GetUserByPolicy(System.Collections.Generic.IEnumerable<IAccount> accounts, string policy)
        {
            foreach (var account in accounts)
            {
                // Do Not Localize
                if (account.HomeAccountId.ObjectId.EndsWith(policy.ToLower()))
                    return account;
            }

            return null;
        }
    }
}
