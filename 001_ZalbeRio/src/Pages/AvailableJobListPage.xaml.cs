/*
 * Shows a list of available job orders. On each appearance the page awaits an authentication token
 * and then has its view model load data. Tapping a row checks location permission before opening
 * the details page. SetDates changes the date range and clears the list without reloading it.
 */
using System;
using System.Threading.Tasks;
using ZalbeRio.ViewModels;
using ZalbeRio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ZalbeRio.Localization;

namespace ZalbeRio.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvailableJobListPage : AvailableJobListPageXaml
    {
        public AvailableJobListPage()
        {
            InitializeComponent();
            BindingContext = new AvailableJobListViewModel(null);

            ToolbarItems.Add(new ToolbarItem("Call RenreFen", "phone_white.png", async () =>
            {
                await PhoneUtils.CallRenreFen();
            }));
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // The token call is awaited first, so GetDataAsync only starts after it finishes.
            await App.Current.Services.AuthenticationService.GetTokenAsync();
            await ViewModel.GetDataAsync();
        }

        public async void JobOrderTapped(object sender, ItemTappedEventArgs e)
        {
            // The "as" cast gives null for an item of another type, and that null is passed on to
            // the details page.
            var jobOrder = e.Item as AvailableJobOrder;
            var shouldShowLocation = await AvailableJobOrderDetailsPage.CheckPermissionsAsync();
            await Navigation.PushAsync(new AvailableJobOrderDetailsPage(jobOrder, shouldShowLocation));
        }

        public void SetDates(DateTime startDate, DateTime endDate)
        {
            ViewModel.StartDate = startDate;
            ViewModel.EndDate = endDate;
            // Nothing reloads here, so callers follow SetDates with LoadDataAsync to fetch the new
            // range.
            ViewModel.Clear();
        }

        public async Task LoadDataAsync()
        {
            await ViewModel.GetDataAsync();
        }
    }
}
