// Stand-in for Microsoft.Identity.Client (MSAL with Azure AD B2C): a plain sign-in page that asks the sign-in stand-in at the authority.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using ZalbeRio.Stubs;

namespace Microsoft.Identity.Client
{
    public sealed class PublicClientApplicationBuilder
    {
        private string authority;

        private PublicClientApplicationBuilder()
        {
        }

        /// <summary>
        /// The client id is dropped, whereas MSAL would send it with each request to the authority.
        /// </summary>
        public static PublicClientApplicationBuilder Create(string clientId)
        {
            return new PublicClientApplicationBuilder();
        }

        public PublicClientApplicationBuilder WithB2CAuthority(string authorityUri)
        {
            this.authority = authorityUri.TrimEnd('/');
            return this;
        }

        /// <summary>
        /// The redirect URI is ignored because the page here never redirects, whereas MSAL has the
        /// sign-in end on this URI.
        /// </summary>
        public PublicClientApplicationBuilder WithRedirectUri(string redirectUri)
        {
            return this;
        }

        public PublicClientApplicationBuilder WithIosKeychainSecurityGroup(string keychainSecurityGroup)
        {
            return this;
        }

        public IPublicClientApplication Build()
        {
            return new PublicClientApplication(this.authority);
        }
    }

    public interface IPublicClientApplication
    {
        Task<IEnumerable<IAccount>> GetAccountsAsync();

        AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account);

        AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes);

        Task RemoveAsync(IAccount account);
    }

    public interface IAccount
    {
        string Username { get; }

        AccountId HomeAccountId { get; }
    }

    public class AccountId
    {
        public AccountId(string objectId)
        {
            this.ObjectId = objectId;
        }

        public string ObjectId { get; }
    }

    public class AuthenticationResult
    {
        public AuthenticationResult(string idToken)
        {
            this.IdToken = idToken;
        }

        public string IdToken { get; }
    }

    public enum Prompt
    {
        SelectAccount
    }

    public class MsalException : Exception
    {
        public MsalException(string errorCode, string errorMessage)
            : base(errorMessage)
        {
            this.ErrorCode = errorCode;
        }

        public string ErrorCode { get; }
    }

    public class MsalClientException : MsalException
    {
        public MsalClientException(string errorCode, string errorMessage)
            : base(errorCode, errorMessage)
        {
        }
    }

    public class MsalServiceException : MsalException
    {
        public MsalServiceException(string errorCode, string errorMessage)
            : base(errorCode, errorMessage)
        {
        }
    }

    public class MsalUiRequiredException : MsalServiceException
    {
        public MsalUiRequiredException(string errorCode, string errorMessage)
            : base(errorCode, errorMessage)
        {
        }
    }

    public sealed class AcquireTokenSilentParameterBuilder
    {
        private readonly IAccount account;
        private string authority;

        internal AcquireTokenSilentParameterBuilder(string authority, IAccount account)
        {
            this.authority = authority;
            this.account = account;
        }

        public AcquireTokenSilentParameterBuilder WithB2CAuthority(string authorityUri)
        {
            this.authority = authorityUri.TrimEnd('/');
            return this;
        }

        public async Task<AuthenticationResult> ExecuteAsync()
        {
            var cached = PublicClientApplication.Find(this.account);
            if (cached == null)
            {
                throw new MsalUiRequiredException("user_null", "No account was passed to AcquireTokenSilent.");
            }

            // Every silent call posts the cached id token to the refresh endpoint, whereas MSAL
            // would first return a cached token that has not expired without making any request.
            var answer = await PublicClientApplication.PostAsync(this.authority + "/refresh", new { id_token = cached.IdToken });
            if (answer.Status == HttpStatusCode.OK)
            {
                return PublicClientApplication.Keep(this.authority, cached.Username, answer.Body);
            }

            if (answer.Status == HttpStatusCode.BadRequest)
            {
                throw new MsalUiRequiredException("invalid_grant", "The account has to sign in again.");
            }

            throw new MsalServiceException("service_not_available", "The sign-in service answered " + (int)answer.Status + ".");
        }
    }

    public sealed class AcquireTokenInteractiveParameterBuilder
    {
        private string authority;
        private IAccount account;

        internal AcquireTokenInteractiveParameterBuilder(string authority)
        {
            this.authority = authority;
        }

        public AcquireTokenInteractiveParameterBuilder WithAccount(IAccount account)
        {
            this.account = account;
            return this;
        }

        public AcquireTokenInteractiveParameterBuilder WithB2CAuthority(string authorityUri)
        {
            this.authority = authorityUri.TrimEnd('/');
            return this;
        }

        /// <summary>
        /// The prompt is ignored, so SelectAccount brings up no account chooser as it would in
        /// MSAL, and the page only pre-fills the name given through WithAccount.
        /// </summary>
        public AcquireTokenInteractiveParameterBuilder WithPrompt(Prompt prompt)
        {
            return this;
        }

        public AcquireTokenInteractiveParameterBuilder WithParentActivityOrWindow(object parent)
        {
            return this;
        }

        /// <summary>
        /// The flag is ignored and the Forms page below is always used, whereas MSAL chooses the
        /// embedded web view or the system browser by this flag.
        /// </summary>
        public AcquireTokenInteractiveParameterBuilder WithUseEmbeddedWebView(bool useEmbeddedWebView)
        {
            return this;
        }

        public Task<AuthenticationResult> ExecuteAsync()
        {
            // Instead of a browser, a Forms page is pushed as a modal on the app's main page, and
            // the task completes when the page finishes or fails if the page cannot be shown.
            var page = new SignInPage(this.authority, this.account?.Username);
            page.Show();
            return page.Result;
        }
    }

    internal sealed class Account : IAccount
    {
        public Account(string username, string objectId, string idToken)
        {
            this.Username = username;
            this.HomeAccountId = new AccountId(objectId);
            this.IdToken = idToken;
        }

        public string Username { get; }

        public AccountId HomeAccountId { get; }

        public string IdToken { get; }
    }

    /// <summary>The client; its accounts are kept for the whole process, like MSAL's in-memory token cache.</summary>
    internal sealed class PublicClientApplication : IPublicClientApplication
    {
        private static readonly List<Account> Accounts = new List<Account>();
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly string authority;

        public PublicClientApplication(string authority)
        {
            this.authority = authority;
        }

        public Task<IEnumerable<IAccount>> GetAccountsAsync()
        {
            lock (Accounts)
            {
                return Task.FromResult<IEnumerable<IAccount>>(Accounts.ToList());
            }
        }

        public AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account)
        {
            return new AcquireTokenSilentParameterBuilder(this.authority, account);
        }

        public AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes)
        {
            return new AcquireTokenInteractiveParameterBuilder(this.authority);
        }

        public Task RemoveAsync(IAccount account)
        {
            lock (Accounts)
            {
                Accounts.RemoveAll(a => a.HomeAccountId.ObjectId == account?.HomeAccountId.ObjectId);
            }

            return Task.CompletedTask;
        }

        internal static void ClearCache()
        {
            lock (Accounts)
            {
                Accounts.Clear();
            }
        }

        internal static Account Find(IAccount account)
        {
            lock (Accounts)
            {
                return Accounts.FirstOrDefault(a => a.HomeAccountId.ObjectId == account?.HomeAccountId.ObjectId);
            }
        }

        /// <summary>The policy is the authority's last segment, e.g. B2C_1_SignIn.</summary>
        internal static string PolicyOf(string authority)
        {
            return authority.Substring(authority.LastIndexOf('/') + 1);
        }

        internal static AuthenticationResult Keep(string authority, string username, JObject answer)
        {
            var objectId = (string)answer["object_id"] + "-" + PolicyOf(authority).ToLowerInvariant();
            var account = new Account(username, objectId, (string)answer["id_token"]);
            lock (Accounts)
            {
                Accounts.RemoveAll(a => a.HomeAccountId.ObjectId == objectId);
                Accounts.Add(account);
            }

            return new AuthenticationResult(account.IdToken);
        }

        internal static async Task<(HttpStatusCode Status, JObject Body)> PostAsync(string uri, object body)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            using (var response = await Http.PostAsync(uri, content).ConfigureAwait(false))
            {
                var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                try
                {
                    return (response.StatusCode, JObject.Parse(text));
                }
                catch (JsonException)
                {
                    return (response.StatusCode, new JObject());
                }
            }
        }
    }

    /// <summary>What the embedded web view would show: email, password, and the B2C page's buttons.</summary>
    internal sealed class SignInPage : ContentPage
    {
        private readonly TaskCompletionSource<AuthenticationResult> done =
            new TaskCompletionSource<AuthenticationResult>(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly string authority;
        private readonly Entry email;
        private readonly Entry password;
        private readonly Label error;
        private bool busy;
        private bool finished;

        public SignInPage(string authority, string username)
        {
            this.authority = authority;
            var reset = PublicClientApplication.PolicyOf(authority).IndexOf("reset", StringComparison.OrdinalIgnoreCase) >= 0;
            this.Title = reset ? "Reset password" : "Sign in";
            this.email = new Entry { Placeholder = "Email", Keyboard = Keyboard.Email, Text = username };
            this.password = new Entry { Placeholder = "Password", IsPassword = true };
            this.error = new Label { TextColor = Color.Red, IsVisible = false };

            var layout = new StackLayout { Padding = 20 };
            layout.Children.Add(new Label { Text = this.Title, FontSize = 24 });
            layout.Children.Add(this.email);
            layout.Children.Add(this.password);
            layout.Children.Add(this.error);
            layout.Children.Add(this.NewButton("Sign in", this.OnSignInClicked));
            if (!reset)
            {
                layout.Children.Add(this.NewButton("Forgot password", (s, e) => this.Leave(new MsalServiceException(
                    "access_denied", "AADB2C90118: The user has forgotten their password."))));
            }

            layout.Children.Add(this.NewButton("Cancel", (s, e) => this.Leave(Canceled())));
            this.Content = layout;
        }

        public Task<AuthenticationResult> Result => this.done.Task;

        public void Show()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await Application.Current.MainPage.Navigation.PushModalAsync(this);
                    Handset.WaitingForUser = true;
                }
                catch (Exception ex)
                {
                    this.done.TrySetException(new MsalClientException("authentication_ui_failed", ex.Message));
                }
            });
        }

        protected override bool OnBackButtonPressed()
        {
            this.Leave(Canceled());
            return true;
        }

        private Button NewButton(string text, EventHandler clicked)
        {
            var button = new Button { Text = text };
            button.Clicked += clicked;
            return button;
        }

        private static Exception Canceled()
        {
            return new MsalClientException("authentication_canceled", "User canceled authentication.");
        }

        /// <summary>Cancel, Forgot password and Back do nothing while a sign-in is being sent.</summary>
        private void Leave(Exception failure)
        {
            if (!this.busy)
            {
                this.Finish(failure, null);
            }
        }

        private async void OnSignInClicked(object sender, EventArgs e)
        {
            if (this.busy)
            {
                return;
            }

            this.busy = true;
            Handset.WaitingForUser = false;
            this.error.IsVisible = false;
            try
            {
                var username = (this.email.Text ?? string.Empty).Trim();
                var answer = await PublicClientApplication.PostAsync(
                    this.authority + "/token", new { email = username, password = this.password.Text ?? string.Empty });
                if (answer.Status == HttpStatusCode.OK)
                {
                    this.Finish(null, PublicClientApplication.Keep(this.authority, username, answer.Body));
                    return;
                }

                this.ShowError((string)answer.Body["error_description"] ?? "Sign-in failed.");
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                this.ShowError("Could not reach the sign-in service.");
            }
            finally
            {
                this.busy = false;
            }
        }

        private void ShowError(string message)
        {
            this.error.Text = message;
            this.error.IsVisible = true;
            Handset.WaitingForUser = true;
        }

        private async void Finish(Exception failure, AuthenticationResult result)
        {
            if (this.finished)
            {
                return;
            }

            this.finished = true;
            Handset.WaitingForUser = false;
            try
            {
                var navigation = Application.Current.MainPage.Navigation;
                if (navigation.ModalStack.LastOrDefault() == this)
                {
                    await navigation.PopModalAsync();
                }
            }
            finally
            {
                if (failure != null)
                {
                    this.done.TrySetException(failure);
                }
                else
                {
                    this.done.TrySetResult(result);
                }
            }
        }
    }
}
