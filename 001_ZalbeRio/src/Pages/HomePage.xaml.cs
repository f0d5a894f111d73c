/*
 * Sets up the home page: it subscribes to push notifications, binds a HomeViewModel, and wires
 * each tapped cell and the toolbar item to open an external link, push a page or start a call. On
 * first appearance, if the device is connected, it tries to sign in silently. If a token comes
 * back, it hands control to the view model's authenticated home navigation.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalbeRio.ViewModels;
using ZalbeRio.Abstractions;
using Plugin.FirebasePushNotification;
using Xamarin.Essentials;


namespace ZalbeRio.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : HomePageXaml
    {
        /// <summary>
        /// Serves as the page's BindingContext and is also what OnAppearing drives during silent
        /// sign-in.
        /// </summary>
        public HomeViewModel HomeViewModel { get; }
        /// <summary>
        /// Makes silent sign-in run once per page instance, not on every return to this page.
        /// </summary>
        bool checkedToken = false;
        /// <summary>
        /// Static, so the latest push token is shared across all HomePage instances; only
        /// Current_OnTokenRefresh writes it here.
        /// </summary>
        public static string deviceTokenId { get; set; }

        readonly IAuthenticationService authenticationService;

        readonly IConnectivityService connectivityService;

        readonly EmployeeDashboardViewModel viewModell;



        public HomePage()
        {
            authenticationService = App.Current.Services.AuthenticationService;
            connectivityService = App.Current.Services.ConnectivityService;

            // The services above are read before the XAML loads, so they are in place before any
            // handler can fire.
            InitializeComponent();

            if (Device.RuntimePlatform != Device.iOS)
            {
                this.BackgroundImageSource = ImageSource.FromFile("background.png");
            }

            // Subscribes the device to the "all" push topic each time a HomePage is constructed.
            CrossFirebasePushNotification.Current.Subscribe("all");

            CrossFirebasePushNotification.Current.OnTokenRefresh += Current_OnTokenRefresh;

            // Color.FromHex reads the payload's "color" entry; a payload without that key keeps
            // the default background.
            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) => {
              // Pushes the modal onto the application's main page navigation rather than this
              // page's own stack.
              Application.Current.MainPage.Navigation.PushModalAsync(new Base.SnapNavigationPage(new NotificationsListPage()
              {
                  BackgroundColor = p.Data.ContainsKey("color") ? Color.FromHex(string.Format("{0}", p.Data["color"])) : Color.Default
              }));
            };

              HomeViewModel = new HomeViewModel();

            BindingContext = HomeViewModel;

            viewModell = new EmployeeDashboardViewModel();

            BecomeARenreFenViewCell.Tapped += async (sender, e) => {

                await Launcher.OpenAsync(new Uri("http://catering.example/no-experience-no-problem/"));
            };

            HireARenreFenViewCell.Tapped += async (sender, e) => {

                await Launcher.OpenAsync(new Uri("http://catering.example/no-experience-no-problem/"));
            };
            TwitterViewCell.Tapped += async (sender, e) => {

                await Launcher.OpenAsync(new Uri("https://twitter.com/Renrefen"));
            };

            FacebookViewCell.Tapped += async (sender, e) => {
                await Launcher.OpenAsync(new Uri("https://www.facebook.com/renrefenculinary"));

            };

            MapViewCell.Tapped += async (sender, e) => {
                await Navigation.PushAsync(new LocationsPage());

            };

            AboutViewCell.Tapped += async (sender, e) => {
                await Launcher.OpenAsync(new Uri("http://catering.example/about-renrefen/"));

            };

            CallRenreFenCell.Tapped += async (sender, e) => {

                await PhoneUtils.CallRenreFen();
            };


            // Offers the same call action as CallRenreFenCell, from the toolbar.
            ToolbarItems.Add(new ToolbarItem("Call RenreFen", "phone_white.png", async () =>
            {
                await PhoneUtils.CallRenreFen();

            }));
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (!checkedToken)
            {
                // The flag is set before the first await, so a second OnAppearing during sign-in
                // won't start another attempt.
                checkedToken = true;

                await connectivityService.ExecuteIfConnected(async () => 
                {
                    // Busy is raised and cleared only when the view model isn't already
                    // authenticating, so an ongoing sign-in keeps control of the busy state.
                    if(!HomeViewModel.Authenticating)
                    {

                        // Marshals the property change onto the UI thread, since this callback may
                        // resume on another thread.
                        Device.BeginInvokeOnMainThread(() => 
                        {
                            HomeViewModel.IsBusy = true;
                        });
                    }
                    // An empty or whitespace token means no cached sign-in, so the page stays as
                    // it is.
                    if(!String.IsNullOrWhiteSpace(await authenticationService.GetTokenSilentAsync()))
                    {
                        await HomeViewModel.GoToAuthenticatedHome();
                    }
                    if(!HomeViewModel.Authenticating)
                    {
                        Device.BeginInvokeOnMainThread(() => 
                        {
                            HomeViewModel.IsBusy = false;
                        });
                    }

                });
            }
        }

        private void Current_OnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
        {
            deviceTokenId = e.Token;
        }
    }
}
