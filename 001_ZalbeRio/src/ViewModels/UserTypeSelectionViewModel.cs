/*
 * Backs a screen where a user picks how to continue: three navigation commands push the employee
 * verification, customer verification or employee application page onto the main page's navigation
 * stack, and LogoutCommand signs the user out through the authentication service before switching
 * the app to its unauthenticated home.
 */
using ZalbeRio.Pages;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    public class UserTypeSelectionViewModel : BaseViewModel
    {
        public Command GoToEmployeeVerificationCommand { get; }
        public Command GoToCustomerVerificationCommand { get; }
        public Command GoToApplyPageCommand { get; }
        public Command LogoutCommand { get; }

        public UserTypeSelectionViewModel()
        {
            GoToEmployeeVerificationCommand = new Command(GoToEmployeeVerification);
            GoToCustomerVerificationCommand = new Command(GoToCustomerVerification);
            GoToApplyPageCommand= new Command(GoToApplyPage);
            LogoutCommand = new Command(Logout);
        }

        private void GoToEmployeeVerification()
        {
            App.Current.MainPage.Navigation.PushAsync(new EmployeeVerificationPage());
        }
        private void GoToCustomerVerification()
        {
            App.Current.MainPage.Navigation.PushAsync(new CustomerVerificationPage());
        }

        private void GoToApplyPage()
        {
            App.Current.MainPage.Navigation.PushAsync(new EmployeeApplicationPage());
        }

        private void Logout()
        {
            // Logout is called first, so the unauthenticated home is shown only after the
            // authentication service's Logout call returns.
            App.Current.Services.AuthenticationService.Logout();
            App.Current.GoToUnauthenticatedHome();
        }
    }
}
