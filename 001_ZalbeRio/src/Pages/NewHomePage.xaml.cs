/*
 * Sets up the home page: it subscribes the device to the "all" push topic, keeps the latest push
 * token in a static property, and opens a notification list modally when a notification is tapped.
 * The page binds to a HomeViewModel. On its first appearance outside iOS, it tries a silent token
 * fetch and moves to the authenticated home when a non-blank token comes back. The toolbar item
 * and the tap handler both place the same phone call.
 */
using Plugin.FirebasePushNotification;
using ZalbeRio.Abstractions;
using ZalbeRio.ViewModels;
using System;
using Xamarin.Forms;

namespace ZalbeRio.Pages
{
    public partial class NewHomePage : NewHomePageXaml
    {
        /// <summary>
        /// Stays false until the first non-iOS appearance, so only that appearance of this page
        /// instance tries the silent sign-in.
        /// </summary>
        private bool checkedToken;
        private readonly IAuthenticationService authenticationService;

        public HomeViewModel HomeViewModel { get; }
        private readonly IConnectivityService connectivityService;
        readonly EmployeeDashboardViewModel viewModell;
        /// <summary>
        /// Static, so the newest token from a refresh is shared across page instances and readable
        /// without one.
        /// </summary>
        public static string deviceTokenId { get; set; }

        public NewHomePage()
        {
            authenticationService = App.Current.Services.AuthenticationService;
            connectivityService = App.Current.Services.ConnectivityService;
            InitializeComponent();
         
            if (Device.RuntimePlatform != Device.iOS)
            {
                BackgroundColor = Color.FromHex("#006300");
            }

            CrossFirebasePushNotification.Current.Subscribe("all");
            CrossFirebasePushNotification.Current.OnTokenRefresh += Current_OnTokenRefresh;
            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {
                // A "color" entry in the payload, a hex colour, sets the list's background. The list
                // gets its own navigation page, so a tapped job can open its details.
                Application.Current.MainPage.Navigation.PushModalAsync(new Base.SnapNavigationPage(new NotificationsListPage { BackgroundColor = p.Data.ContainsKey("color") ? Color.FromHex($"{p.Data["color"]}") : Color.Default }));
            };

            HomeViewModel = new HomeViewModel();
            this.BindingContext = HomeViewModel;

            viewModell = new EmployeeDashboardViewModel();

            ToolbarItems.Add(new ToolbarItem("Call RenreFen", "phone_white.png", async () => await PhoneUtils.CallRenreFen(), ToolbarItemOrder.Default, 0));
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform != Device.iOS && !checkedToken)
            {
                // Set before the await, so an OnAppearing that runs while this attempt is pending
                // does not start a second one.
                checkedToken = true;
                await connectivityService.ExecuteIfConnected(async () =>
                {
                    // IsBusy is left alone while the view model is already authenticating, so this
                    // block does not override its busy state.
                    if (!HomeViewModel.Authenticating)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            HomeViewModel.IsBusy = true;
                        });
                    }

                    // A null, empty or whitespace token leaves the user on this page.
                    if (!string.IsNullOrWhiteSpace(await this.authenticationService.GetTokenSilentAsync()))
                    {
                        await HomeViewModel.GoToAuthenticatedHome();
                    }

                    if (!HomeViewModel.Authenticating)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            HomeViewModel.IsBusy = false;
                        });
                    }
                });
            }
        }

        private async void OnCallNowTapped(object sender, EventArgs e)
        {
            await PhoneUtils.CallRenreFen();
        }

        void Current_OnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
        {
            // Overwrites any earlier value, so only the token from the last refresh is kept.
            deviceTokenId = e.Token;
        }
    }
}
