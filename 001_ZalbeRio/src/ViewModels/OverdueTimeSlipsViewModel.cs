/*
 * Fetches the employee's overdue time-slip jobs from the API on each refresh and replaces the
 * bound JobOrders list with them. An error response is shown, and the previous list is kept.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ZalbeRio.Abstractions;
using ZalbeRio.Models;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// The signed-in employee's shifts whose time slips are overdue.
    /// </summary>
    public class OverdueTimeSlipsViewModel : BaseViewModel
    {
        private readonly App app;
        private readonly IApiService apiService;
        private bool searchedOnce;

        public ObservableCollection<JobOrder> JobOrders { get; } = new ObservableCollection<JobOrder>();

        public Command JobOrdersRefreshCommand { get; }

        /// <summary>
        /// This stays false until one load has succeeded, so the empty message does not show before
        /// the first result.
        /// </summary>
        public bool NoJobsFound => JobOrders.Count == 0 && searchedOnce;

        public OverdueTimeSlipsViewModel() : base(null)
        {
            this.app = App.Current;
            this.apiService = app.Services.ApiService;

            JobOrdersRefreshCommand = new Command(async () => await GetDataAsync());
        }

        public async Task GetDataAsync()
        {
            IsBusy = true;
            var response = await apiService.GetOverdueEmployeeTimeslipsAsync();
            IsBusy = false;

            if (await ShowErrorsAsync(response))
            {
                return;
            }

            searchedOnce = true;
            JobOrders.Clear();
            foreach (var jobOrder in response.JobOrders ?? new JobOrder[0])
            {
                JobOrders.Add(jobOrder);
            }

            // NoJobsFound is computed and searchedOnce changes without a notice, so the change is
            // raised by hand.
            OnPropertyChanged(nameof(NoJobsFound));
        }
    }
}
