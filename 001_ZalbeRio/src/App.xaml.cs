/*
 * Bootstraps the Xamarin.Forms application: the constructor publishes the instance as App.Current,
 * builds the service locator from the native services, sets the text culture and shows the home
 * page inside a navigation page. On start it starts App Center crash and analytics reporting, then
 * compares the server's release number with the installed build and offers a store link when they
 * differ. On resume, unless the launch parameters carry an "eventType" key, it raises local
 * notifications for overdue time confirmations on Android for signed-in customers. Errors in these
 * lifecycle steps are caught and logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using ZalbeRio.Pages;
using ZalbeRio.Pages.Base;
using ZalbeRio.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalbeRio
{
    public partial class App : Application
    {
        private readonly IApiService apiService;
        private readonly App app;

        public static App Current { get; private set; }

        public object UiParent { get; }

        public ISnapServiceLocator Services { get; }

        /// <summary>
        /// A direct cast, so reading this throws InvalidCastException whenever MainPage is not a
        /// RootPage.
        /// </summary>
        public RootPage RootPage => (RootPage)MainPage;

        /// <summary>
        /// Read by OnResume to decide whether overdue notifications are created.
        /// </summary>
        public Dictionary<string, object> Parameters { get; set; }

        public App(Dictionary<string, object> parameters, ISnapNativeServiceLocator nativeServices, object uiParent)
        {
            // Current must be set first, because the api service below is read through it.
            Current = this;
            Parameters = parameters;
            UiParent = uiParent;

            Services = new SnapServiceLocator(this, nativeServices);

            app = Current;
            apiService = app.Services.ApiService;

            // The culture is set before InitializeComponent and before any page is created.
            TextResources.Culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();

            InitializeComponent();
            MainPage = new SnapNavigationPage(new NewHomePage());
        }

        public void GoToUnauthenticatedHome()
        {
            // Replaces the whole navigation stack with a fresh home page rather than pushing onto
            // it.
            MainPage = new SnapNavigationPage(new NewHomePage());
        }

        /// <summary>
        /// async void, so any exception escaping here could not be awaited by the caller; the catch
        /// logs it to the console instead.
        /// </summary>
        protected override async void OnStart()
        {
            try
            {
                AppCenter.Start("android={ANDROID_APP_SECRET};" +
                    "ios={IOS_APP_SECRET}",
                    typeof(Crashes), typeof(Analytics));


                await CheckForUpdateAsync();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("An error occurred: " + ex.Message);
            }
        }

        public async Task CheckForUpdateAsync()
        {
            try
            {
                var buildNumber = AppInfo.BuildString;

                var applicationMainResponse = await apiService.GetApplicationMain();
                if (applicationMainResponse != null)
                {

                    if (Device.RuntimePlatform.Equals("Android"))
                    {
                        // Both values must parse as integers; any difference prompts, whether the
                        // server number is higher or lower (for example, server 42 and installed
                        // 41). If either parse fails, no prompt is shown.
                        if (int.TryParse(applicationMainResponse.applicationMains.AndroidReleaseNumber, out int androidRelease) && int.TryParse(buildNumber, out int currentBuild) && androidRelease != currentBuild)
                        {

                            var answer = await App.Current.MainPage.DisplayAlert("Update Required", "To get the best app experience, kindly update to the latest version available.", "OK", "Cancel");
                            // DisplayAlert returns true for the "OK" button and false for
                            // "Cancel".
                            if (answer == true)
                            {
                                await Browser.OpenAsync("https://play.google.com/store/apps/details?id=com.renrefen.zalberio");
                            }
                            return;
                        }
                    }
                    else
                    {
                        // Platforms other than Android and iOS fall through with no prompt.
                        if (Device.RuntimePlatform.Equals("iOS") && int.TryParse(applicationMainResponse.applicationMains.AppleIosReleaseNumber, out int iosRelease) && int.TryParse(buildNumber, out int currentBuild) && iosRelease != currentBuild)
                        {
                            var answer = await App.Current.MainPage.DisplayAlert("Update Required", "To get the best app experience, kindly update to the latest version available.", "OK", "Cancel");
                            if (answer == true)
                            {
                                await Launcher.OpenAsync("https://apps.apple.com/pk/app/renrefen-app/id1341358309");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures such as a null applicationMains are swallowed and logged, so startup
                // continues.
                System.Console.WriteLine("An error occurred: " + ex.Message);
            }
        }

        protected override void OnSleep()
        {
        }

        protected override async void OnResume()
        {
            if (Parameters == null || !Parameters.ContainsKey("eventType"))
            {
                try
                {
                    await CreateLocalTimeConfirmationNotifications();
                }
                catch (Exception ex)
                {
                    // Errors are reported to App Center Crashes rather than thrown from the async
                    // void handler.
                    Crashes.TrackError(ex);
                }
            }
        }

        private async Task CreateLocalTimeConfirmationNotifications()
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                return;
            }

            // Each guard returns quietly: a non-Android platform, a blank silent token or a
            // non-customer identity means no notifications.
            var token = await Services.AuthenticationService.GetTokenSilentAsync();

            if (string.IsNullOrWhiteSpace(token))
            {
                return;
            }

            if (!Services.IdentityService.IsCustomer)
            {
                return;
            }

            var fullfillmentResponse = await Services.ApiService.GetOverdueTimeConfirmationsAsync();

            // A null array produces no notifications; otherwise each overdue entry gets its own
            // local notification.
            if (fullfillmentResponse.Fullfillments != null)
            {
                for (int i = 0; i < fullfillmentResponse.Fullfillments.Length; i++)
                {
                    var fullfillment = fullfillmentResponse.Fullfillments[i];
                    Services.Native.LocalNotificationService.SendTimeConfirmationOverdue(fullfillment);
                }
            }
        }
    }
}
