/*
 * Collects a work application from a signed-in user who has no role yet and sends it to the
 * server. The constructor prefills the names and email from the identity service, and Init loads
 * the franchise list once. SubmitAsync checks the form and posts an EmployeeApplication built from
 * the bound fields. When the server reports no errors, it pushes the completion page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using ZalbeRio.Pages;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// The work application of a signed-in user who has no role yet.
    /// </summary>
    public class EmployeeApplicationViewModel : BaseViewModel
    {
        private readonly App app;
        private readonly IApiService apiService;
        /// <summary>
        /// Stays null until a franchise load succeeds, and Init uses that null as its only sign
        /// that it still has to load.
        /// </summary>
        private IList<Franchise> franchises;
        private bool loadingFranchises;

        public IList<Franchise> Franchises
        {
            get { return franchises; }
            set { franchises = value; OnPropertyChanged(); }
        }

        public bool LoadingFranchises
        {
            get { return loadingFranchises; }
            set { loadingFranchises = value; OnPropertyChanged(); }
        }

        public Franchise Franchise { get; set; }
        public CostCenter CostCenter { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public bool IsValidEmail { get; set; }

        /// <summary>
        /// Fifty-one two-letter codes, the fifty states plus DC, offered for the State field.
        /// </summary>
        public IList<string> States { get; } = new[]
        {
            "AL", "AK", "AZ", "AR", "CA", "CO", "CT", "DE", "DC", "FL", "GA", "HI", "ID", "IL", "IN", "IA", "KS",
            "KY", "LA", "ME", "MD", "MA", "MI", "MN", "MS", "MO", "MT", "NE", "NV", "NH", "NJ", "NM", "NY", "NC",
            "ND", "OH", "OK", "OR", "PA", "RI", "SC", "SD", "TN", "TX", "UT", "VT", "VA", "WA", "WV", "WI", "WY"
        };

        public Command SubmitCommand { get; }

        public EmployeeApplicationViewModel() : base(null)
        {
            this.app = App.Current;
            this.apiService = app.Services.ApiService;

            var identityService = app.Services.IdentityService;
            FirstName = identityService.FirstName;
            LastName = identityService.LastName;
            // Takes the first address on the signed-in identity, or null when there is none, in
            // which case the user has to type one.
            Email = identityService.EmailAddresses?.FirstOrDefault();

            SubmitCommand = new Command(async () => await SubmitAsync());
        }

        public async Task Init()
        {
            // A failed load leaves Franchises null, so calling Init again retries; after a
            // successful load, later calls return at once.
            if (Franchises != null)
                return;

            LoadingFranchises = true;
            var response = await apiService.GetFranchises();
            LoadingFranchises = false;

            if (response != null && !response.HasErrors)
                Franchises = response.Franchises;
        }

        private async Task SubmitAsync()
        {
            // MiddleName is the only form field left unchecked. Email is tested by the email
            // validator rather than for blankness.
            var required = new[] { FirstName, LastName, Address, City, State, ZipCode, Phone };
            if (Franchise == null || CostCenter == null || required.Any(string.IsNullOrWhiteSpace) || !Behaviors.EmailValidatorBehavior.IsValidEmail(Email))
            {
                await app.MainPage.DisplayAlert(TextResources.Alert_Title_InvalidRequest, "Please fill in every field except the middle name, with a valid email address.", TextResources.OK);
                return;
            }

            IsBusy = true;
            var response = await apiService.SendEmployeeApplicationAsync(new EmployeeApplication
            {
                FranchiseId = Franchise.Id,
                CostCenterId = CostCenter.Id,
                FirstName = FirstName,
                MiddleName = MiddleName,
                LastName = LastName,
                Address = Address,
                City = City,
                State = State,
                ZipCode = ZipCode,
                Phone = Phone,
                Email = Email
            });
            // The busy flag is cleared before any error alert, so the spinner is gone while the
            // alert shows.
            IsBusy = false;

            if (await ShowErrorsAsync(response))
                return;

            // Only reached when ShowErrorsAsync reports no errors; the Continue button on the
            // completion page then signs in again.
            await app.MainPage.Navigation.PushAsync(new EmployeeApplicationCompletePage());
        }
    }
}
