using System;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using ZalbeRio.ViewModels;
using Xamarin.Forms;

namespace ZalbeRio.Pages
{
    // class inheritance must match the type declared on the XAML page
    public partial class OverdueTimeSlipsPage : OverdueTimeSlipsPageXaml
    {
        public OverdueTimeSlipsPage()
        {
            InitializeComponent();

            BindingContext = new OverdueTimeSlipsViewModel();

            ToolbarItems.Add(new ToolbarItem("Call RenreFen", "phone_white.png", async () =>
            await PhoneUtils.CallRenreFen(), ToolbarItemOrder.Default, 0));
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            //To make sure token is up to date
            await App.Current.Services.AuthenticationService.GetTokenAsync();

            // Runs after the token refresh above, so the data request goes out with a current
            // token.
            await ViewModel.GetDataAsync();
        }
        public async void JobOrderTapped(Object sender, ItemTappedEventArgs e)
        {
            // The cast throws unless every list item is a JobOrder.
            var jobOrder = (JobOrder)e.Item;
            // Checked on every tap, before the push, so the details page gets the current
            // permission result.
            var hasLocationPermission = await JobOrderDetailsPage.CheckPermissionsAsync();
            await Navigation.PushAsync(new JobOrderDetailsPage(jobOrder, hasLocationPermission, false));     //PushAsync if new page in stack, PushModalAsync if you want it to behave like a popup
        }
    }
}
