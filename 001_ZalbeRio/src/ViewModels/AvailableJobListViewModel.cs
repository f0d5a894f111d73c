/*
 * Pages through available job orders for a date range, 25 at a time, using the shift start of the
 * last loaded job as the cursor. The refresh command clears all state and loads from the start.
 * The show-more command moves the cursor to the last job and loads the next page. Each command
 * fetches a token first, then GetDataAsync runs through the connectivity service, merges jobs by
 * Id, and decides from the response whether more can be shown. When a full page brings nothing
 * new, it retries with a moved cursor. Because JobOrders is changed in place, bound views are told
 * to rebind by swapping the collection out and back on the main thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace ZalbeRio.ViewModels
{
    public class AvailableJobListViewModel : BaseViewModel
    {
        private Command jobOrdersRefreshCommand;
        private Command jobOrdersShowMoreCommand;
        /// <summary>
        /// GetDataAsync reads these fields directly, so StartDate and EndDate must be set before a
        /// load.
        /// </summary>
        private DateTime startDate;
        private DateTime endDate;
        /// <summary>
        /// Paging cursor: null asks for the first page, otherwise jobs after this shift start are
        /// requested.
        /// </summary>
        private DateTime? after;
        private bool canShowMore;
        /// <summary>
        /// Set once a load has run, so NoJobsFound stays false before the first search rather than
        /// reporting an empty result.
        /// </summary>
        private bool searchedOnce = false;

        private readonly App app;
        private readonly IAuthenticationService authenticationService;
        private readonly IApiService apiService;
        private readonly IConnectivityService connectivityService;

        public Command JobOrdersRefreshCommand { get => jobOrdersRefreshCommand; }
        public Command JobOrdersShowMoreCommand { get => jobOrdersShowMoreCommand; }
        /// <summary>
        /// True only after a search that left the list empty.
        /// </summary>
        public bool NoJobsFound { get => (this.JobOrders == null || this.JobOrders.Count == 0) && searchedOnce; }


        public ObservableCollection<AvailableJobOrder> JobOrders { get; private set; } = new ObservableCollection<AvailableJobOrder>();

        public bool CanShowMore
        {
            get { return canShowMore; }
            set { canShowMore = value; OnPropertyChanged("CanShowMore"); }
        }

        public DateTime StartDate
        {
            get { return this.startDate; }
            set { this.startDate = value; OnPropertyChanged(nameof(StartDate)); }
        }

        public DateTime EndDate
        {
            get { return this.endDate; }
            set { this.endDate = value; OnPropertyChanged(nameof(EndDate)); }
        }

        

        public AvailableJobListViewModel(INavigation navigation = null) : base(navigation)
        {
            this.app = App.Current;
            this.authenticationService = app.Services.AuthenticationService;
            this.apiService = app.Services.ApiService;
            this.connectivityService = app.Services.ConnectivityService;

            jobOrdersRefreshCommand = new Command(async () =>
            {
                Clear();
                await authenticationService.GetTokenAsync();
                await GetDataAsync();
                OnPropertyChanged("NoJobsFound");
            });

            jobOrdersShowMoreCommand = new Command(async () =>
            {
                if (this.JobOrders.Count == 0 || !CanShowMore)
                    return;

                // Jobs that share this shift start may come back on the next page; the Id check in
                // GetDataAsync keeps them from being added twice.
                after = this.JobOrders.Last().ShiftStart;
                await authenticationService.GetTokenAsync();
                await GetDataAsync();
                OnPropertyChanged("NoJobsFound");

            });
            OnPropertyChanged("NoJobsFound");
        }

        /// <summary>
        /// Resets paging to the first page. It writes canShowMore through the field, so the notices
        /// are raised by hand.
        /// </summary>
        public void Clear()
        {
            searchedOnce = false;
            canShowMore = true;
            after = null;
            this.JobOrders.Clear();
            OnPropertyChanged("CanShowMore");
            OnPropertyChanged("NoJobsFound");
        }

        public async Task GetDataAsync()
        {
            try
            {
                await this.connectivityService.ExecuteIfConnected(async () =>
                {
                    //Without the following line, the progress bar will not show
                    Device.BeginInvokeOnMainThread(() => { IsBusy = true; });

                    searchedOnce = true;
                    //Only repeat if we have to lengthen a partial day so we get something new
                    bool retry;
                    // Allows up to 10 requests per call; another is made only when a full page
                    // held nothing new.
                    int retriesLeft = 10;
                    do
                    {
                        retry = false;
                        retriesLeft--;
                        // 25 is the page size, and the TotalTaken check below compares against the
                        // same number.
                        var response = await apiService.GetAvailableJobOrders(startDate, endDate, after, 25);

                        // An API error or model errors end the whole call after an alert, and jobs
                        // merged on earlier passes are kept.
                        if (response.Error != null)
                        {
                            var errorDetails = response.Error;
                            await this.app.MainPage.DisplayAlert(TextResources.Alert_Title_Error, errorDetails.Message, TextResources.OK);
                            this.IsBusy = false;
                            return;
                        }

                        if (response.ModelErrors != null)
                        {
                            var errorMessages = response.ModelErrors.Select(e => $"Field: {e.Key}; Error: {e.Value.Code} - {e.Value.Message}");
                            var modelErrors = string.Join("\n", errorMessages);
                            await this.app.MainPage.DisplayAlert(TextResources.Alert_Title_InvalidRequest, modelErrors, TextResources.OK);
                            this.IsBusy = false;
                            return;
                        }

                        // Starts at the page length and drops by one for each job already present
                        // by Id, so it ends as the number actually added.
                        int newJobCount = response.JobOrders.Length;

                        foreach (var job in response.JobOrders)
                        {
                            if (!JobOrders.Any(x => x.Id == job.Id))
                            {
                                JobOrders.Add(job);
                            }
                            else
                            {
                                newJobCount--;
                            }
                        }

                        // Example: 12 taken means the server has nothing further, so show-more
                        // turns off. 25 taken with 3 new turns it on. 25 taken with none new moves
                        // the cursor and retries.
                        if (response.TotalTaken < 25)
                        {
                            canShowMore = false;
                        }
                        else if (newJobCount == 0)
                        {
                            // If the cursor already equals the page's last shift start, resending
                            // it would return the same page, so it steps forward one minute.
                            // Otherwise it jumps to that last shift start.
                            if (after == response.LastShiftStart)
                                after = after.Value.Add(TimeSpan.FromMinutes(1)); //Just increment by one minute; this may affect what you are seeing with ties
                            else
                                after = response.LastShiftStart;

                            retry = true;
                            // Stays false so that if all 10 tries bring nothing new, show-more
                            // ends up off.
                            canShowMore = false;
                        }
                        else
                        {
                            canShowMore = true;
                        }
                    } while (retry && retriesLeft > 0);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Forcing changes on main thread without adding and removing would be more difficult
                        var temp = JobOrders;
                        // Assigning an empty collection and then the original raises two JobOrders
                        // notices, so bound lists re-read items that were added off the main
                        // thread. CanShowMore and NoJobsFound are raised here because their
                        // backing fields were written directly.
                        JobOrders = new ObservableCollection<AvailableJobOrder>();
                        OnPropertyChanged("JobOrders");
                        JobOrders = temp;
                        OnPropertyChanged("JobOrders");
                        OnPropertyChanged("CanShowMore");
                        OnPropertyChanged("NoJobsFound");
                        this.IsBusy = false;
                    });
                });
            }
            catch (Exception e)
            {
                // Catches failures from the request or the loop; IsBusy is reset here too.
                this.IsBusy = false;
                await app.MainPage.DisplayAlert("Error", e.Message, "OK");
            }
        }
    }
}
