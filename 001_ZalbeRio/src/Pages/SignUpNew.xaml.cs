/*
 * Drives a sign-up form where a user picks a customer or employee role, enters account details and
 * confirms a phone number with an SMS code. On construction the page takes its services from
 * App.Current.Services, binds a CostCenterViewModel and loads franchises with their cost centers
 * from the API's newsignup endpoint into that view model. Picker handlers store the chosen
 * franchise and cost center ids in franId and ccId. Text handlers recolor the password frames, and
 * CheckTextFields enables the create button for the chosen role. Phone verification runs in two
 * steps through Twilio Verify, and helpers look up existing users through Microsoft Graph and read
 * account state through IApiService.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Permissions.Abstractions;
using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using ZalbeRio.Services;
using ZalbeRio.ViewModels;
using Twilio;
using Twilio.Clients;
using Twilio.Rest.Verify.V2.Service;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace ZalbeRio.Pages
{
#pragma warning disable XAOBS003
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpNew : ContentPage
    {
        private readonly IAuthenticationService authenticationService;
        private readonly IIdentityService identityService;
        private readonly INotificationHubService notificationHubService;
        private readonly IConnectivityService connectivityService;
        private readonly IDeviceConstants deviceConstants;
        private readonly IApiService apiService;
        /// <summary>
        /// Base address of the backend; GetApiResponseFromAPI trims a trailing slash from it before
        /// adding the newsignup path.
        /// </summary>
        private readonly string apiUri;
        /// <summary>
        /// Id of the franchise picked in FCenter. It keeps its last value when the picker's item is
        /// not a FranchiseResult.
        /// </summary>
        private Guid franId;
        /// <summary>
        /// Id of the cost center picked in CCenter, set only when the selected item is a CC.
        /// </summary>
        private Guid ccId;
        /// <summary>
        /// Becomes true only after the SMS code check returns "approved"; nothing in this page sets
        /// it back to false.
        /// </summary>
        private bool isVerified;

        /// <summary>
        /// Emptied when the phone number is approved in OnVerifyPhoneClicked.
        /// </summary>
        private Dictionary<string, string> verificationCodes = new Dictionary<string, string>();

        private readonly string apiKey;
        private readonly string accountSid;
        private readonly string authToken;

        /// <summary>
        /// Services are read before InitializeComponent, and BindingContext is set before
        /// InitializeAsync runs, because InitializeAsync casts BindingContext to
        /// CostCenterViewModel and would fail on any other type.
        /// </summary>
        public SignUpNew()
        {
            apiService = App.Current.Services.ApiService;
            identityService = App.Current.Services.IdentityService;
            notificationHubService = App.Current.Services.NotificationHubService;
            authenticationService = App.Current.Services.AuthenticationService;
            connectivityService = App.Current.Services.ConnectivityService;
            deviceConstants = App.Current.Services.Native.DeviceConstants;
            apiUri = App.Current.Services.Config.ApiUri;

            apiKey = App.Current.Services.Config.ApiKey;
            accountSid = "<TWILIO_ACCOUNT_SID>";
            authToken = "<TWILIO_AUTH_TOKEN>";

            InitializeComponent();

            BindingContext = new CostCenterViewModel();

            this.authenticationService = App.Current.Services.AuthenticationService;
            PasswordButton.Focused += PasswordButtonFocused;
            // Not awaited, because the method is async void; the franchise list fills in after the
            // constructor returns, and any failures are handled inside it.
            InitializeAsync();
        }
        

        /// <summary>
        /// Wires every required field and picker to CheckTextFields, so the create buttons are
        /// re-evaluated on each edit or selection.
        /// </summary>
        private void enableSignUp()
        {
            EmailButton.TextChanged += (s, e) => CheckTextFields();
            PasswordButton.TextChanged += (s, e) => CheckTextFields();
            ConfirmPasswordButton.TextChanged += (s, e) => CheckTextFields();
            Role.SelectedIndexChanged += (s, e) => CheckTextFields();
            GivenName.TextChanged += (s, e) => CheckTextFields();
            Surname.TextChanged += (s, e) => CheckTextFields();
            CustNo.TextChanged += (s, e) => CheckTextFields();
            FCenter.SelectedIndexChanged += (s, e) => CheckTextFields();
            CCenter.SelectedIndexChanged += (s, e) => CheckTextFields();
        }

        /// <summary>
        /// Runs on every focus of the password entry. DisplayAlert is not awaited, so the handler
        /// returns while the rules are still on screen.
        /// </summary>
        private void PasswordButtonFocused(object sender, FocusEventArgs e)
        {
            string message = "1. Should be at least 8 characters long." + System.Environment.NewLine +
                             "2. Should contain at least one special character.(@,!,#,$)" + System.Environment.NewLine +
                             "3. Should contain at least one digit(0-9)" + System.Environment.NewLine +
                             "4. Should contain at least one letter.(A-Z)" ;
            DisplayAlert("Password Rules:", message, "OK");
        }

        /// <summary>
        /// Async void, so an exception that escaped would not reach the caller; the catch turns any
        /// load or parse failure into an alert and leaves the pickers empty.
        /// </summary>
        private async void InitializeAsync()
        {
            try
            {
                var viewModel = (CostCenterViewModel)BindingContext;
                var franchises = await FetchFranchisesFromAPI();

                if (franchises != null)
                {
                    viewModel.SelectedFranchises = franchises.ToList();
                }
            }
            catch (Exception ex)
            {
                // Without the states and locations an employee cannot sign up, so the user is told.
                await App.Current.MainPage.DisplayAlert("An unexpected error occurred.", "The states and locations could not be loaded. Please try again in a while.", TextResources.OK);
            }
        }

        /// <summary>
        /// Rebuilds each franchise with its cost centers projected to CC objects that carry only Id
        /// and Name. A franchise whose CostCenters is null throws here, and InitializeAsync shows
        /// that as the load-failure alert.
        /// </summary>
        private async Task<List<FranchiseResult>> FetchFranchisesFromAPI()
        {
            var json = await GetApiResponseFromAPI();
            var franchises = new List<FranchiseResult>();
            var franchiseResults = JsonConvert.DeserializeObject<List<FranchiseResult>>(json);
            foreach (var franchiseResult in franchiseResults)
            {
                var franchiseId = franchiseResult.Id;
                var franchiseName = franchiseResult.Name;
                var franchiseCostCenters = franchiseResult.CostCenters.Select(cc => new CC { Id = cc.Id, Name = cc.Name }).ToList();

                var franchise = new FranchiseResult { Id = franchiseId, Name = franchiseName, CostCenters = franchiseCostCenters };
                franchises.Add(franchise);
            }
            return franchises;
        }

        /// <summary>
        /// A base of ".../api/" becomes ".../api/newsignup", because only one slash is kept between
        /// the parts. A non-success status throws HttpRequestException from
        /// EnsureSuccessStatusCode, so callers never parse an error body.
        /// </summary>
        private async Task<string> GetApiResponseFromAPI()
        {
            using var httpClient = new HttpClient();
            var baseUrl = apiUri.TrimEnd('/'); // Remove trailing slash if present
            var endpointUrl = $"{baseUrl}/newsignup";
            var uri = new Uri(endpointUrl);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);

            using var response = await httpClient.SendAsync(requestMessage);
            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsStringAsync();

        }

        /// <summary>
        /// All four rules must hold. For example, "abcdefg1!" passes with 9 characters, letters, a
        /// digit and '!' as punctuation, while "Password1" fails because it has no symbol or
        /// punctuation character. Letters of either case satisfy the letter rule.
        /// </summary>
        private bool IsPasswordValid(string password)
        {
            if (password.Length >= 8 &&
                (password.Any(char.IsLower) || password.Any(char.IsUpper)) &&
                password.Any(char.IsDigit) &&
                (password.Any(char.IsSymbol) || password.Any(char.IsPunctuation)))
            {
                return true;
            }
            return false;
        }

        private async void OnSignInTapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new NewHomePage());
        }

        /// <summary>
        /// The selected cost center is cleared first so that a cost center from the previous
        /// franchise does not stay selected after the franchise changes.
        /// </summary>
        private void FCenter_SelectedIndexChanged(object sender, EventArgs e)
        {
            var viewModel = (CostCenterViewModel)BindingContext;
            viewModel.SelectedCostCenter = null;

            if (FCenter.SelectedItem is FranchiseResult franchise)
            {
                franId= franchise.Id;

            }

        }

        private void CCPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CCenter.SelectedItem is CC costCenter)
            {
                ccId= costCenter.Id;
            }
        }

        /// <summary>
        /// Compares the two entries directly, so two empty entries count as matching and give the
        /// default border.
        /// </summary>
        private void UpdateReconfirmPasswordFieldColor()
        {
            if (PasswordButton.Text == ConfirmPasswordButton.Text)
            {
                ConfirmPasswordFrame.BorderColor = Color.Default;
            }
            else
            {
                ConfirmPasswordFrame.BorderColor = Color.Red;
            }
        }

        /// <summary>
        /// Both this handler and OnPasswordTextChanged call the match check, so editing either
        /// entry updates the confirm border.
        /// </summary>
        public void OnConfirmPasswordTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateReconfirmPasswordFieldColor();
        }

        public void OnPasswordTextChanged(object sender, TextChangedEventArgs e)
        {
            var newValue = e.NewTextValue;
            bool isPasswordValid = IsPasswordValid(newValue);
            // The border turns red while the text breaks any rule in IsPasswordValid and goes back
            // to default as soon as every rule holds.
            PasswordFrame.BorderColor = isPasswordValid ? Color.Default : Color.Red;

            UpdateReconfirmPasswordFieldColor();
        }

        /// <summary>
        /// Checks run when the phone entry loses focus. Only text that is not blank and contains a
        /// '+' shows and enables the send-code button; the other cases only show an alert.
        /// </summary>
        private async void PhoneButton_Unfocused(object sender, FocusEventArgs e)
        {
            var customEntry = (CustomEntry)sender;
            if (string.IsNullOrWhiteSpace(customEntry.Text))
            {
                await App.Current.MainPage.DisplayAlert("Alert", "Phone number cannot be empty", TextResources.OK);
            }
            else if (!customEntry.Text.Contains("+"))
            {
                await App.Current.MainPage.DisplayAlert("Alert", "Phone number must be started with '+'", TextResources.OK);
            }
            else
            {
                CodeNoSendButton.IsEnabled = true;
                CodeNoSendButton.IsVisible = true;
            }
        }

        private async void OnSendPhoneCodeClicked(object sender, EventArgs e)
        {
            var accountSid = "<TWILIO_ACCOUNT_SID>";
            var authToken = "<TWILIO_AUTH_TOKEN>";
            var phoneNumber = PhoneButton.Text;

            // Everything except digits is dropped and a single '+' is put in front; for example
            // "+1 (234) 567" becomes "+1234567". This is the form sent to the verification
            // service.
            var phoneNo = "+" + new string(phoneNumber.Where(char.IsDigit).ToArray());


            // The static client is set up first, and then its REST client is replaced with one
            // built from Config.TwilioUri, so the request below goes through that configured
            // client.
            TwilioClient.Init(accountSid, authToken);
            TwilioClient.SetRestClient(RebaseHandler.TwilioClientFor(accountSid, authToken, App.Current.Services.Config.TwilioUri));

            try
            {
                var verification = await VerificationResource.CreateAsync(
                    to: phoneNo,
                    channel: "sms",
                    pathServiceSid: "<TWILIO_VERIFY_SERVICE_SID>");

                // A "pending" status means the code was sent. Only then are the code entry, verify
                // and resend controls shown; any other status leaves the form as it was.
                if (verification.Status.ToLower() == "pending")
                {
                    CodeNoSendButton.IsVisible = false;
                    VerificationPhoneFrame.IsVisible = true;
                    VerificationPhoneEntry.IsVisible = true;
                    VerifyPhButton.IsVisible= true;
                    ReSendPhButton.IsVisible= true;

                    await App.Current.MainPage.DisplayAlert("Verification Code", "Verification Code Sent Successfully.", TextResources.OK);
                }
            }
            catch (Exception ex)
            {
                // After a failure the send button is enabled again so the user can ask for another
                // code.
                CodeNoSendButton.IsEnabled = true;
                await App.Current.MainPage.DisplayAlert("Enter Again", "Please request the code again.", TextResources.OK);
            }
        }

        /// <summary>
        /// Each character comes from a fresh 4-byte value from the cryptographic generator taken
        /// modulo 10, giving a digit. Length 6 gives six digits, and a negative length gives an
        /// empty string through Math.Max.
        /// </summary>
        private string GenerateVerificationCode(int length)
        {
            const string chars = "1234567890";
            var code = new char[Math.Max(length, 0)];
            using (var random = RandomNumberGenerator.Create())
            {
                var buffer = new byte[4];
                for (int i = 0; i < code.Length; i++)
                {
                    random.GetBytes(buffer);
                    code[i] = chars[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)chars.Length)];
                }
            }
            return new string(code);
        }

        /// <summary>
        /// Checks the entered code against the same normalized number that OnSendPhoneCodeClicked
        /// sent to, so the formatting used here must match that method.
        /// </summary>
        private async void OnVerifyPhoneClicked(object sender, EventArgs e)
        {
            NumberFrame.IsVisible= true;
            PhoneButton.IsVisible= true;

            CodeNoSendButton.IsVisible= false;

            var phoneNumber = PhoneButton.Text;
            var verificationCode = VerificationPhoneEntry.Text;

            // The '+' prefix means phoneNumber is never blank after this line, so the guard below
            // in effect requires only a code.
            phoneNumber = "+" + new string(phoneNumber.Where(char.IsDigit).ToArray());

            if (!string.IsNullOrWhiteSpace(phoneNumber) && !string.IsNullOrWhiteSpace(verificationCode))
            {
                var accountSid = "<TWILIO_ACCOUNT_SID>";
                var authToken = "<TWILIO_AUTH_TOKEN>";


                TwilioClient.Init(accountSid, authToken);
                TwilioClient.SetRestClient(RebaseHandler.TwilioClientFor(accountSid, authToken, App.Current.Services.Config.TwilioUri));

                try
                {
                    var verifyServiceSid = "<TWILIO_VERIFY_SERVICE_SID>";
                    var verification = await VerificationCheckResource.CreateAsync(
                        pathServiceSid: verifyServiceSid,
                        code: verificationCode,
                        to: phoneNumber
                    );

                    // On approval the phone entry, its frame and the send button are greyed and
                    // disabled, and isVerified is set, so the number can no longer be changed.
                    if (verification.Status.ToLower() == "approved")
                    {
                        await App.Current.MainPage.DisplayAlert("Code Verified!", "Continue with the rest of your application.", TextResources.OK);
                        
                        VerificationPhoneEntry.Text = string.Empty;
                        VerificationPhoneEntry.IsVisible = false;
                        VerifyPhButton.IsVisible = false;
                        ReSendPhButton.IsVisible = false;
                        PhoneButton.IsEnabled= false;
                        PhoneButton.BackgroundColor = Color.LightGray;
                        NumberFrame.BackgroundColor = Color.LightGray;                       
                        VerificationPhoneFrame.IsVisible = false;
                        CodeNoSendButton.IsVisible = true;
                        CodeNoSendButton.BackgroundColor= Color.LightGray;
                        CodeNoSendButton.IsEnabled = false;
                        verificationCodes.Clear();
                        isVerified = true;
                    }
                    else if (verification.Status.ToLower() == "expired")
                    {
                        await App.Current.MainPage.DisplayAlert("Verification Failed.", "Try Again.", TextResources.OK);
                        CodeNoSendButton.IsVisible= false;
                        ReSendPhButton.IsVisible= true;
                    }
                    else
                    {
                        await App.Current.MainPage.DisplayAlert("Verification Failed.", "Try Again.", TextResources.OK);
                        CodeNoSendButton.IsVisible= false;
                        ReSendPhButton.IsVisible= true;

                    }
                }
                catch (Exception ex)
                {
                    await App.Current.MainPage.DisplayAlert("Enter Again", "Please request the code again.", TextResources.OK);
                }
            }
        }

        /// <summary>
        /// Choosing "Customer" shows the customer number field and the customer buttons. Any other
        /// role shows the franchise and cost center pickers and the employee buttons. The two
        /// branches switch the same controls in opposite directions.
        /// </summary>
        private void OnRoleSelectedIndexChanged(object sender, EventArgs e)
        {
            if (Role.SelectedItem.ToString() == "Customer")
            {
                CustNo.IsVisible = true;
                CustNoFrame.IsVisible = true;
                FranchiseFrame.IsVisible = false;
                FCenter.IsVisible = false;
                CreateCustButton.IsVisible = true;
                CancelCustButton.IsVisible = true;
                GotoSignInCustLabel.IsVisible = true;
                CreateEmpButton.IsVisible = false;
                CancelEmpButton.IsVisible = false;
                Gotosigninemp.IsVisible = false;
                CCFrame.IsVisible = false;
                CCenter.IsVisible = false;
            }
            else
            {
                CustNo.IsVisible = false;
                CustNoFrame.IsVisible = false;
                FranchiseFrame.IsVisible = true;
                FCenter.IsVisible = true;
                CCFrame.IsVisible = true;
                CCenter.IsVisible = true;
                CreateEmpButton.IsVisible = true;
                CancelEmpButton.IsVisible = true;
                Gotosigninemp.IsVisible = true;
                CreateCustButton.IsVisible = false;
                CancelCustButton.IsVisible = false;
                GotoSignInCustLabel.IsVisible = false;
            }
        }

        /// <summary>
        /// Returns the id of a user whose identity matches the email, or null when none matches. If
        /// several match, the last one in the response wins.
        /// </summary>
        public async Task<string> isEmailThere(string email)
        {
            var authResponse = await GetGraphAccessToken();
            var authResult = JObject.Parse(authResponse);
            string accessToken = (string)authResult["access_token"];
            using var httpClient = new HttpClient();
            // Single quotes are doubled for the OData string literal before URL escaping, so ab'c
            // goes into the filter as ab''c. A null email searches for an empty string.
            var filterEmail = Uri.EscapeDataString((email ?? string.Empty).Replace("'", "''"));
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, App.Current.Services.Config.GraphUri + "v1.0//users?$filter=identities/any(c:c/issuerAssignedId eq '" + filterEmail + "' and c/issuer eq 'tenant.example')&$select=id");
            requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            using var response = await httpClient.SendAsync(requestMessage);
            response.EnsureSuccessStatusCode();
            var content = await response.Content.ReadAsStringAsync();
            var json = System.Text.Json.JsonSerializer.Deserialize<System.Text.Json.JsonElement>(content);
            var values = json.GetProperty("value");
            string userID = null;
            foreach (var value in values.EnumerateArray())
            {
                userID = value.GetProperty("id").GetString();
            }

            return userID;
        }

        /// <summary>
        /// Uses the client-credentials grant and returns the raw JSON body. isEmailThere reads
        /// access_token from it, and a failed status throws before any parsing.
        /// </summary>
        private async Task<string> GetGraphAccessToken()
        {
            using var httpClient = new HttpClient();
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, App.Current.Services.Config.GraphTokenUri);
            var formContent = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
 {
     new KeyValuePair<string, string>("grant_type", "client_credentials"),
     new KeyValuePair<string, string>("client_id", "<GRAPH_CLIENT_ID>"),
     new KeyValuePair<string, string>("client_secret", "<GRAPH_CLIENT_SECRET>"),
     new KeyValuePair<string, string>("scope", "https://graph.microsoft.com/.default")
 });
            requestMessage.Content = formContent;
            using var response = await httpClient.SendAsync(requestMessage);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }


        /// <summary>
        /// Only user type "e" loads the employee record and stores it through SetSelf. Every other
        /// type returns true without calling the API, and false means the load returned errors or
        /// no record.
        /// </summary>
        private async Task<bool> LoadSelf()
        {
            if (identityService.UserType == "e")
            {
                var result = await apiService.GetEmployeeSelf();

                if (result.HasErrors || result.Self == null)
                    return false;

                identityService.SetSelf(result.Self);
            }

            return true;
        }


        /// <summary>
        /// Passes the id and flag straight to IApiService and returns its result unchanged.
        /// </summary>
        private async Task<bool> CheckAccountStatus(Guid id, bool type)
        {
            var result = await apiService.GetAccountStatus(id, type);

            return result;
        }

        /// <summary>
        /// Only emptiness is checked here. The customer button also needs a customer number, and
        /// the employee button needs both a franchise and a cost center, with -1 meaning nothing is
        /// picked.
        /// </summary>
        private void CheckTextFields()
        {
            bool isEmailEmpty = string.IsNullOrEmpty(EmailButton.Text);
            bool isPasswordEmpty = string.IsNullOrEmpty(PasswordButton.Text);
            bool isConfirmPaswordEmpty = string.IsNullOrEmpty(ConfirmPasswordButton.Text);
            bool isPhoneEmpty = string.IsNullOrEmpty(PhoneButton.Text);
            bool isGivenNameEmpty = string.IsNullOrEmpty(GivenName.Text);
            bool isSurnameEmpty = string.IsNullOrEmpty(Surname.Text);
            bool isRoleEmpty = Role.SelectedIndex == -1;
            bool isCustNoEmpty = string.IsNullOrEmpty(CustNo.Text); 
            bool isFCenterEmpty = FCenter.SelectedIndex == -1;
            bool isCCenterEmpty = CCenter.SelectedIndex == -1;

            CreateCustButton.IsEnabled = !isEmailEmpty && !isPasswordEmpty && !isConfirmPaswordEmpty && !isPhoneEmpty && !isGivenNameEmpty && !isSurnameEmpty && !isRoleEmpty && !isCustNoEmpty;
            CreateEmpButton.IsEnabled = !isEmailEmpty && !isPasswordEmpty && !isConfirmPaswordEmpty && !isPhoneEmpty && !isGivenNameEmpty && !isSurnameEmpty && !isRoleEmpty && !isFCenterEmpty && !isCCenterEmpty;

        }

    }
}
