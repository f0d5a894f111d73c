/*
 * Employee dashboard page that forwards button taps to its view model. Each trip button carries
 * its trip id as CommandParameter, and each handler parses it into a Guid before awaiting the
 * matching view model call. Data is reloaded every time the page appears.
 */
using System;
using Xamarin.Forms;
using System.Linq;
using ZalbeRio.ViewModels;
using System.Net.Http;
using System.Net.Http.Headers;
using ZalbeRio.Models;
using Plugin.FirebasePushNotification;

namespace ZalbeRio.Pages
{
    public partial class EmployeeDashboardPage : EmployeeDashboardPageXaml
    {
        readonly EmployeeDashboardViewModel viewModel;
        string deciveId;
        public EmployeeDashboardPage()
        {
            InitializeComponent();
            viewModel = new EmployeeDashboardViewModel();
            // XAML bindings resolve against this view model instance.
            BindingContext = viewModel;

            ToolbarItems.Add(new ToolbarItem("Call RenreFen", "phone_white.png", async () =>
            {
                await PhoneUtils.CallRenreFen();

            }));
        }

        public async void StartClicked(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            // CommandParameter is converted to text and parsed as a Guid; a null parameter becomes
            // an empty string, and that or any non-GUID text makes the Guid constructor throw
            // FormatException.
            var tripid = new Guid(Convert.ToString(btn.CommandParameter));
            await viewModel.StartEndTrip(tripid);
        }
        public async void ApproveNextJob(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            var tripid = new Guid(Convert.ToString(btn.CommandParameter));
            // Takes the first address from the identity service, or null when the list is null or
            // empty.
            var email = App.Current.Services.IdentityService.EmailAddresses?.FirstOrDefault();
            await viewModel.ApproveNextJob(tripid, email);
        }
        public async void ReturnClicked(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            var tripid = new Guid(Convert.ToString(btn.CommandParameter));
            await viewModel.StartEndReturnTrip(tripid);
        }
        public async void ShowDetail(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            var tripid = new Guid(Convert.ToString(btn.CommandParameter));
            // ShowDetail and ShowDetailreturn differ only in this flag: false here, true there.
            await viewModel.ShowDetail(tripid, false);
        }
        public async void ShowDetailreturn(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            var tripid = new Guid(Convert.ToString(btn.CommandParameter));
            await viewModel.ShowDetail(tripid, true);
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not just the first, so the dashboard data is refetched
            // each time.
            await viewModel.LoadDataAsync();
        }

        private void Current_OnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
        {
            // Only the token string is passed on to the view model.
            viewModel.Current_OnTokenRefresh(e.Token);
        }

        public void addDeviceToken(string token)
        {
            deciveId = token;
        }
    }
}
