/*
 * Loads the signed-in user's notifications from the API service into an observable list that the
 * view binds to. JobOrdersRefreshCommand reruns this same load.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ZalbeRio.Abstractions;
using ZalbeRio.Models;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// The signed-in employee's notifications.
    /// </summary>
    public class NotificationsListViewModel : BaseViewModel
    {
        private readonly App app;
        private readonly IApiService apiService;

        public ObservableCollection<NotificationsViewModel> NotificationsList { get; } = new ObservableCollection<NotificationsViewModel>();

        public Command JobOrdersRefreshCommand { get; }

        public NotificationsListViewModel(INavigation navigation = null) : base(navigation)
        {
            this.app = App.Current;
            this.apiService = app.Services.ApiService;

            JobOrdersRefreshCommand = new Command(async () => await GetDataAsync());
        }

        public async Task GetDataAsync()
        {
            // The busy flag is reset before any error is shown.
            IsBusy = true;
            var response = await apiService.GetNotifications();
            IsBusy = false;

            // On errors the list keeps what it showed before. Otherwise it is cleared and
            // refilled, with a null Notification array treated as empty.
            if (await ShowErrorsAsync(response))
            {
                return;
            }

            NotificationsList.Clear();
            foreach (var notification in response.Notification ?? new NotificationsViewModel[0])
            {
                NotificationsList.Add(notification);
            }
        }
    }
}
