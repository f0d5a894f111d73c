using System.Threading.Tasks;
using ZalbeRio.ViewModels;
using Xamarin.Forms;

namespace ZalbeRio.Pages
{
    public partial class NotificationsListPage : NotificationsListPageXaml
    {
        public NotificationsListPage()
        {
            InitializeComponent();
            BindingContext = new NotificationsListViewModel(null);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Awaiting the token first means the data request below starts only after
            // authentication has finished; the returned token itself is not kept.
            await App.Current.Services.AuthenticationService.GetTokenAsync();
            await ViewModel.GetDataAsync();
        }


        public async void JobOrderTapped(object sender, ItemTappedEventArgs e)
        {
            // The cast assumes every tapped list item is a JobOrder, and any other item type
            // throws InvalidCastException.
            var jobOrder = (Models.JobOrder)e.Item;
            // The location permission result is found before navigation and handed to the details
            // page.
            var hasLocationPermission = await JobOrderDetailsPage.CheckPermissionsAsync();
            await Navigation.PushAsync(new JobOrderDetailsPage(jobOrder, hasLocationPermission, false));
        }

        /// <summary>
        /// Runs the same reload as OnAppearing but returns a Task, so callers can await it.
        /// </summary>
        public async Task LoadDataAsync()
        {
            await ViewModel.GetDataAsync();
        }
    }
}
