/*
 * Builds the app's main split-view shell: a menu pane and a detail area whose content changes by
 * menu type. The constructor reads the user type from the identity service, builds the menu with
 * it, and waits for navigation to the customer or employee home. NavigateAsync creates each detail
 * page on first use, caches it for reuse, resets date ranges on list pages, then either replaces
 * Detail or pushes onto the current navigation stack. Log out, HR mail and account deletion
 * perform an action instead of showing a page. GoToOrderAsync loads an order header through the
 * API service and pushes a customer order page.
 */
namespace ZalbeRio.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ZalbeRio.Abstractions;
    using ZalbeRio.Localization;
    using Microsoft.AppCenter.Crashes;
    using Models;
    using Xamarin.Forms;
    using System.Threading.Tasks;

    public class RootPage : MasterDetailPage
    {
        private readonly App app;
        private readonly IIdentityService identityService;
        private readonly IAuthenticationService authenticationService;
        private readonly IApiService apiService;

        /// <summary>
        /// Cache of detail pages keyed by menu type; a page is created once and the same instance,
        /// with its state, is shown on every later visit.
        /// </summary>
        private readonly Dictionary<MenuType, Page> pages = new Dictionary<MenuType, Page>();

        public RootPage()
        {
            app = App.Current;
            identityService = app.Services.IdentityService;
            authenticationService = app.Services.AuthenticationService;

            apiService = app.Services.ApiService;

            // In portrait the menu pane sits beside the detail instead of sliding over it.
            MasterBehavior = MasterBehavior.SplitOnPortrait;

            // Customer status decides both which menu entries MenuPage builds and which home page
            // is opened first.
            var isCustomer = identityService.UserType == identityService.CustomerType;
            Master = new MenuPage(this, Navigation, isCustomer);

            Title = "ZalbeRio";

            // Blocking here means Detail is already set when the constructor returns.
            if (isCustomer)
                NavigateAsync(MenuType.CustomerHome).GetAwaiter().GetResult();
            else
                NavigateAsync(MenuType.EmployeeHome).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Passes navigatePush as false, so a menu selection replaces Detail instead of stacking on
        /// it.
        /// </summary>
        internal async Task NavigateAsync(MenuType menuType, Dictionary<string, object> parameters = null)
        {
            await NavigateAsync(menuType, false, parameters);
        }
        internal async Task NavigateAsync(MenuType menuType, bool navigatePush, Dictionary<string, object> parameters = null)
        {
            Page page = null;

            // Only uncached menu types are built; the parameters reach a page constructor or
            // SetDates here only on its first visit.
            if (!pages.ContainsKey(menuType))
            {
                switch (menuType)
                {
                    case MenuType.OrderCreate:
                        pages.Add(menuType, new OrderCreatePage());
                        break;
                    case MenuType.OrderHistory:
                        pages.Add(menuType, new OrderSearchPage());
                        break;
                    case MenuType.TimeConfirmations:
                        pages.Add(menuType, new TimeConfirmationsPage());
                        break;
                    case MenuType.CustomerHome:
                        // The dashboard receives parameters only when first created; later
                        // CustomerHome calls reuse it and ignore new parameters.
                        pages.Add(menuType, new Base.SnapNavigationPage(new CustomerDashboardPage(parameters)));
                        break;
                    case MenuType.EmployeeHome:
                        pages.Add(menuType, new Base.SnapNavigationPage(new EmployeeDashboardPage()));
                        break;
                    case MenuType.OrderList:
                        OrderListPage orderList = new OrderListPage();
                        // The three list pages need parameters holding DateTime values under both
                        // startDate and endDate keys, and get SetDates here and again in the
                        // second switch on their first visit.
                        DateTime prevstartDate = (DateTime)parameters["startDate"];
                        DateTime prevendDate = (DateTime)parameters["endDate"];
                        orderList.SetDates(prevstartDate, prevendDate);
                        pages.Add(menuType, orderList);
                        break;
                    case MenuType.JobList:
                        JobListPage jobList = new JobListPage();
                        prevstartDate = (DateTime)parameters["startDate"];
                        prevendDate = (DateTime)parameters["endDate"];
                        jobList.SetDates(prevstartDate, prevendDate);
                        pages.Add(menuType, jobList);
                        break;
                    case MenuType.AvailableJobList:
                        AvailableJobListPage availJobList = new AvailableJobListPage();
                        prevstartDate = (DateTime)parameters["startDate"];
                        prevendDate = (DateTime)parameters["endDate"];
                        availJobList.SetDates(prevstartDate, prevendDate);
                        pages.Add(menuType, availJobList);
                        break;
                    case MenuType.JobHistory:
                        pages.Add(menuType, new JobSearchPage());
                        break;
                    case MenuType.AvailableJobs:
                        pages.Add(menuType, new AvailableJobSearchPage());
                        break;
                    case MenuType.LogOut:
                        // Logout finishes before the unauthenticated home is shown; nothing is
                        // cached and Detail is left as it was.
                        await authenticationService.Logout();
                        app.GoToUnauthenticatedHome();
                        return;
                    case MenuType.Notifications:
                        pages.Add(menuType, new NotificationsListPage());
                        break;
                    case MenuType.Leave:
                        pages.Add(menuType, new LeaveManagementPage());
                        break;
                    case MenuType.HRMail:
                        // Opens the device mail client and returns without caching or changing
                        // Detail.
                        Device.OpenUri(new Uri("mailto:hr@office.example"));
                        return;
                    case MenuType.ProfilePage:
                        pages.Add(menuType, new Base.SnapNavigationPage(new ProfilePage()));
                        break;
                    case MenuType.DeleteAccount:
                        // Answering No returns with no change; Yes disables the account, then logs
                        // out, then shows the unauthenticated home.
                        var confirmed = await DisplayAlert("Alert!", "Do you really want to Delete?", "Yes", "No");
                        if(confirmed)
                        {
                            await apiService.DisableAccount(identityService.Id, identityService.IsEmployee);
                            await authenticationService.Logout();
                            app.GoToUnauthenticatedHome();
                        }
                        return;

                    default:
                        break;
                }
            }
            // A menu type that no case above adds to the cache must already be in it for this
            // lookup to succeed.
            page = pages[menuType];

            switch (menuType)
            {
                case MenuType.OrderList:

                    // Runs on every visit, cached or not, so list pages always show the range
                    // passed in this call. When both values are DateTime's default, the range
                    // becomes today to today plus 30 days, e.g. a visit on the 1st gets the 1st
                    // through the 31st.
                    DateTime startDate = (DateTime)parameters.FirstOrDefault(p => p.Key == "startDate").Value;
                    DateTime endDate = (DateTime)parameters.FirstOrDefault(p => p.Key == "endDate").Value;

                    if (startDate == default && endDate == default)
                        ((OrderListPage)page).SetDates(DateTime.Now.Date, DateTime.Now.Date.AddDays(30));
                    else
                        ((OrderListPage)page).SetDates(startDate, endDate);
                    break;
                case MenuType.JobList:
                    startDate = (DateTime)parameters.FirstOrDefault(p => p.Key == "startDate").Value;
                    endDate = (DateTime)parameters.FirstOrDefault(p => p.Key == "endDate").Value;

                    if (startDate == default && endDate == default)
                        ((JobListPage)page).SetDates(DateTime.Now.Date, DateTime.Now.Date.AddDays(30));
                    else
                        ((JobListPage)page).SetDates(startDate, endDate);
                    break;
                case MenuType.AvailableJobList:
                    startDate = (DateTime)parameters.FirstOrDefault(p => p.Key == "startDate").Value;
                    endDate = (DateTime)parameters.FirstOrDefault(p => p.Key == "endDate").Value;

                    if (startDate == default && endDate == default)
                        ((AvailableJobListPage)page).SetDates(DateTime.Now.Date, DateTime.Now.Date.AddDays(30));
                    else
                        ((AvailableJobListPage)page).SetDates(startDate, endDate);
                    break;
                default:
                    break;
            }

            // Closes the menu pane so the chosen page is visible.
            IsPresented = false;

            // Detail is null only on the first navigation from the constructor, so that call
            // always assigns it directly.
            if (Detail == null)
            {
                Detail = page;
            }
            else if (navigatePush)
            {
                // Pushing keeps the current page on the stack so back returns to it; a Detail
                // without a navigation stack is replaced instead.
                if (Detail is NavigationPage navigationPage)
                    await navigationPage.PushAsync(page);
                else
                    Detail = page;
            }
            else
            {
                Detail = page;
            }
        }
        /// <summary>
        /// An empty id, a non-customer user or a missing Detail each show the same error alert and
        /// stop; otherwise the header is fetched and the order page is pushed onto Detail's own
        /// navigation stack, or the alert is shown if the result has errors.
        /// </summary>
        public async Task GoToOrderAsync(Guid orderId)
        {
            if (orderId == Guid.Empty || !identityService.IsCustomer || Detail == null)
            {
                await DisplayAlert(
                    TextResources.Alert_Title_Error,
                    TextResources.Alert_Message_Error_GetOrder,
                    TextResources.OK);
                return;
            }

            var result = await apiService.GetOrderHeaderAsync(orderId);

            if (!result.HasErrors)
                await Detail.Navigation.PushAsync(new CustomerOrderPage(result.OrderHeader));
            else
                await DisplayAlert(
                        TextResources.Alert_Title_Error,
                        TextResources.Alert_Message_Error_GetOrder,
                        TextResources.OK);
        }

        private void Init()
        {
            // Requires Master to be assigned first, as the constructor does before any other work.
            Master.BackgroundColor = Color.FromHex("#009900");
        }
    }
}
