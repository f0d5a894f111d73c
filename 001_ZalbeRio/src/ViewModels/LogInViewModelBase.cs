/*
 * Signs the user in and decides where they land. LogInAsync asks the authentication service for a
 * token and, only when one comes back, calls GoToAuthenticatedHome. That method routes on user
 * type and account status and, for employees, on whether their own record can be loaded into the
 * identity service before the root page is shown.
 */
using System.Threading.Tasks;
using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using ZalbeRio.Pages;
using ZalbeRio.Pages.Base;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// Signs the user in and routes them: a token without a user type goes to the user type
    /// selection, a disabled account is refused, anyone else gets the menu of their role.
    /// </summary>
    public class LogInViewModelBase : BaseViewModel
    {
        private readonly App app;
        private readonly IAuthenticationService authenticationService;
        private readonly IIdentityService identityService;
        private readonly IApiService apiService;

        public bool Authenticating { get; private set; }

        public Command GoToLogInCommand { get; }

        public Command GoToSignUpCommand { get; }

        public LogInViewModelBase()
        {
            this.app = App.Current;
            this.authenticationService = app.Services.AuthenticationService;
            this.identityService = app.Services.IdentityService;
            this.apiService = app.Services.ApiService;

            GoToLogInCommand = new Command(async () => await LogInAsync());
            GoToSignUpCommand = new Command(async () => await app.MainPage.Navigation.PushAsync(new SignUpNew()));
        }

        private async Task LogInAsync()
        {
            Authenticating = true;
            IsBusy = true;
            try
            {
                // An empty or missing token leaves the user on the current page with no message.
                if (!string.IsNullOrWhiteSpace(await authenticationService.GetTokenAsync()))
                {
                    await GoToAuthenticatedHome();
                }
            }
            finally
            {
                // Runs even if sign-in or routing throws, so the busy state is always reset.
                Authenticating = false;
                IsBusy = false;
            }
        }

        public async Task GoToAuthenticatedHome()
        {
            if (string.IsNullOrEmpty(identityService.UserType))
            {
                app.MainPage = new SnapNavigationPage(new UserTypeSelectionPage());
                return;
            }

            // GetAccountStatus answers true for a disabled account.
            if (await apiService.GetAccountStatus(identityService.Id, identityService.IsEmployee) || !await LoadSelf())
            {
                // Reached when the account is disabled or the employee record cannot be loaded.
                // The || short-circuits, so a disabled account never reaches LoadSelf. The user is
                // signed out before the alert and the move to the unauthenticated home.
                await authenticationService.Logout();
                await app.MainPage.DisplayAlert(TextResources.Alert_Title_Error, "Could not log in with current user.", TextResources.OK);
                app.GoToUnauthenticatedHome();
                return;
            }

            app.MainPage = new RootPage();
        }

        private async Task<bool> LoadSelf()
        {
            // Only employees need their own record, so other user types pass without a call. For
            // employees, an error or a missing record fails the whole sign-in.
            if (identityService.IsEmployee)
            {
                var result = await apiService.GetEmployeeSelf();

                if (result.HasErrors || result.Self == null)
                    return false;

                identityService.SetSelf(result.Self);
            }

            return true;
        }
    }
}
