/*
 * Loads the signed-in employee's job orders between StartDate and EndDate, earliest first, into an
 * observable list, and sends shift approvals back to the server. The searchedOnce flag and the
 * explicit NoJobsFound notification keep the empty-state message hidden until a search has
 * succeeded.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ZalbeRio.Abstractions;
using ZalbeRio.Models;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// The signed-in employee's job orders for the date range, with confirmation of each shift.
    /// </summary>
    public class JobListViewModel : BaseViewModel
    {
        private readonly App app;
        private readonly IApiService apiService;
        private bool searchedOnce;

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        public ObservableCollection<JobOrder> JobOrders { get; } = new ObservableCollection<JobOrder>();

        public Command JobOrdersRefreshCommand { get; }

        /// <summary>
        /// It is computed, so nothing raises its change on its own; GetDataAsync raises it after
        /// refilling the list.
        /// </summary>
        public bool NoJobsFound => JobOrders.Count == 0 && searchedOnce;

        public JobListViewModel(INavigation navigation = null) : base(navigation)
        {
            this.app = App.Current;
            this.apiService = app.Services.ApiService;

            JobOrdersRefreshCommand = new Command(async () => await GetDataAsync());
        }

        public async Task GetDataAsync()
        {
            IsBusy = true;
            var response = await apiService.GetJobOrders(StartDate, EndDate, orderTimeAscending: true);
            IsBusy = false;

            // On errors the previous list and searchedOnce stay as they were.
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

            OnPropertyChanged(nameof(NoJobsFound));
        }

        public async Task ApproveNextJob(Guid id, string confirmedBy)
        {
            var response = await apiService.ApproveJobOrder(id, confirmedBy);

            await ShowErrorsAsync(response);
        }

        public async Task ApproveAllNextJob(string confirmedBy)
        {
            // ToList takes a snapshot before the awaits. Approvals run one at a time, each showing
            // its own errors, and the list is not reloaded afterwards.
            foreach (var jobOrder in JobOrders.Where(j => !j.IsApprove).ToList())
            {
                await ApproveNextJob(jobOrder.Id, confirmedBy);
            }
        }
    }
}
