using Microsoft.AppCenter.Analytics;
using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// Lists overdue time slips grouped by shift date and approves them one at a time or all at
    /// once.
    /// </summary>
    public class TimeConfirmationsViewModel : BaseViewModel
    {
        ObservableCollection<OrderFullfillmentGroup> fullfillmentGroups;
        Command fullfillmentRefreshCommand;
        Command approveAllCommand;

        readonly App app;
        readonly IApiService apiService;
        readonly IConnectivityService connectivityService;

        // This one is public, and it has a private 'set'.
        public ObservableCollection<OrderFullfillmentGroup> FullfillmentGroups
        {
            get { return fullfillmentGroups; }
            private set
            {
                fullfillmentGroups = value;
                OnPropertyChanged();
            }
        }

        // These two command return the respective private variable.
        public Command FullfillmentRefreshCommand { get { return fullfillmentRefreshCommand; } }
        public Command ApproveAllCommand { get { return approveAllCommand; } }
        /// <summary>
        /// Null-safe: with no collection the lifted comparison is false, so Approve All is
        /// disabled.
        /// </summary>
        public bool CanApproveAll { get { return fullfillmentGroups?.Count > 0; } }
        /// <summary>
        /// Must stay the inverse of CanApproveAll; both are recomputed only when LoadDataAsync
        /// raises their notifications.
        /// </summary>
        public bool NoTimeSlips { get { return fullfillmentGroups == null || fullfillmentGroups.Count == 0; } }



        public TimeConfirmationsViewModel() : base(null)
        {
            // throws Exception if App.Current is null.
            app = App.Current;

            // we will use these properties to talk to to the backend API, and to determine connectivity status.
            apiService = app.Services.ApiService;
            connectivityService = app.Services.ConnectivityService;

            // initialize this variable to an empty collection.
            FullfillmentGroups = new ObservableCollection<OrderFullfillmentGroup>();


            // create the commands that are bound to UI actions (for Refresh and Approve All click actions).
            fullfillmentRefreshCommand = new Command(async () =>
            {
                await LoadDataAsync();
            });

            approveAllCommand = new Command(async () =>
            {
                // Confirmation comes before any network work; declining does nothing at all.
                if (await App.Current.MainPage.DisplayAlert(
                       TextResources.Alert_Title_Confirm, "Approve ALL time slips?", TextResources.Yes, TextResources.No))
                {
                    await ApproveAllAsync();
                }
            });
        }


        /// <summary>
        /// Marks the slip confirmed in place and returns the same instance, so the loaded objects
        /// are changed even if the update fails.
        /// </summary>
        OrderFullfillment Approve(OrderFullfillment orderFullfillment)
        {
            orderFullfillment.TimeConfirmed = true;
            return orderFullfillment;
        }


        public async Task ApproveAllAsync()
        {

            // When offline the whole block is skipped, so nothing is marked or sent.
            await connectivityService.ExecuteIfConnected(async () =>
            {

                // show 'busy' (loading) cover.
                IsBusy = true;

                var fullfillments = new List<OrderFullfillment>();
                foreach (var g in FullfillmentGroups)
                {
                    foreach (var f in g)
                    {
                        // Every slip in every group is approved; times and breaks are sent as
                        // loaded, unedited.
                        fullfillments.Add(Approve(f));
                    }
                }
                // One batched call for all slips; the reload runs after it so the overdue list
                // drops the approved ones.
                await apiService.UpdateFullfillmentsAsync(fullfillments.ToArray());
                // LoadDataAsync sets IsBusy false itself, so the cover is already off before the
                // analytics event.
                await LoadDataAsync();

                // analytics: track this action.
                Analytics.TrackEvent("Approved All Time Slips At Once");

                // hide 'busy' (loading) cover.
                IsBusy = false;
            });

        }

        // Load data from the API, generate groups, and update UI.
        public async Task LoadDataAsync()
        {

            await connectivityService.ExecuteIfConnected(async () =>
            {

                // show 'busy' (loading) cover.
                IsBusy = true;

                // get new time confirmations in an array.
                var fullfillments = await GetFullfillmentsAsync();

                // pass the array of fullfillments to GenerateFullfillmentGroups to create an array of groups.
                var groups = GenerateFullfillmentGroups(fullfillments);

                // Building a new collection and swapping it in replaces the list with a single
                // change notification instead of one per group.
                var obsGroups = new ObservableCollection<OrderFullfillmentGroup>();
                for (int i = 0; i < groups.Length; i++)
                {
                    obsGroups.Add(groups[i]);
                }

                FullfillmentGroups = obsGroups;

                // explicitly trigger notifications for the UI elements bound to following properties.
                OnPropertyChanged(nameof(FullfillmentGroups));
                // These computed properties raise nothing on their own, so they must be notified
                // after every reload.
                OnPropertyChanged(nameof(NoTimeSlips));
                OnPropertyChanged(nameof(CanApproveAll));

                // Make sure any busy and loading UI components are turned back off.
                IsBusy = false;
            });
        }

        async Task<OrderFullfillment[]> GetFullfillmentsAsync()
        {

            // await the HTTP request. This is a useful but potentially time-consuming operation.
            OrderFullfillmentsResponse response = await apiService.GetOverdueTimeConfirmationsAsync();

            // normal return value.
            if (response.Fullfillments != null)
            {
                // A non-null array is returned even if an error is also set; errors are shown only
                // when no list came back.
                return response.Fullfillments;
            }

            // handle HTTP error returned by the API.
            if (response.Error != null)
            {
                Error error = response.Error;
                await app.MainPage.DisplayAlert(TextResources.Alert_Title_Error, error.Message, TextResources.OK);
            }
            else if (response.ModelErrors != null)
            {
                // Each model error becomes one line, e.g. "Field: TimeIn; Error: <code> -
                // <message>".
                IEnumerable<string> lines = response.ModelErrors.Select(e => $"Field: {e.Key}; Error: {e.Value.Code} - {e.Value.Message}");
                string message = string.Join("\n", lines);
                await app.MainPage.DisplayAlert(TextResources.Alert_Title_InvalidRequest, message, TextResources.OK);
            }
            // something went wrong if response.Fullfillments was null and there is no error information.
            else
            {
                await app.MainPage.DisplayAlert(TextResources.Alert_Title_Error, TextResources.Alert_Message_Error_General, TextResources.OK);

            }

            // return an empty array if there was an HTTP error and no .Fullfillments returned from the API.
            return new OrderFullfillment[0];
        }

        OrderFullfillmentGroup[] GenerateFullfillmentGroups(OrderFullfillment[] fullfillments)
        {

            // use a dictionary to group the fullfillments based on their ShiftStart date.
            var dict = new Dictionary<DateTime, OrderFullfillmentGroup>();

            foreach (var f in fullfillments)
            {
                // Slips without a ShiftStart all fall into one group keyed by default(DateTime).
                DateTime date = f.ShiftStart?.Date ?? default(DateTime);
                if (!dict.ContainsKey(date))
                {
                    // Groups keep the order in which each date is first seen; no sorting by date
                    // is done.
                    dict.Add(date, new OrderFullfillmentGroup { Date = date });
                }
                dict[date].Add(f);
            }

            // return the values of the dictionary (groups) as an array.
            return dict.Values.ToArray();
        }

    }
}
