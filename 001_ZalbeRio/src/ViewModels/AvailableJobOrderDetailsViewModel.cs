/*
 * Backs the detail view of one available job order, letting the user request it or withdraw the
 * request through the API service. Both commands set IsBusy and run the call through the
 * connectivity service. On success they flip JobOrder.Requested, raise a JobOrder notice and
 * record an analytics event. RequestButtonEnabled combines the uniform confirmation with IsBusy,
 * so every change to either input raises its notice by hand.
 */
using System;
using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Analytics = Microsoft.AppCenter.Analytics.Analytics;

namespace ZalbeRio.ViewModels
{
    public class AvailableJobOrderDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// The request button stays disabled until this is true.
        /// </summary>
        private bool uniformConfirmed;

        private readonly App app;
        private readonly IApiService apiService;
        private readonly IConnectivityService connectivityService;
        public AvailableJobOrder JobOrder { get; private set; }
        public Pin Pin { get; set; }
        public bool HasLocationPermission { get; private set; }
        public Command RequestCommand { get; private set; }
        public Command UnrequestCommand { get; private set; }

        public bool UniformConfirmed
        {
            get => uniformConfirmed;
            set
            {
                uniformConfirmed = value;
                OnPropertyChanged(nameof(UniformConfirmed));
                OnPropertyChanged(nameof(RequestButtonEnabled));
            }
        }

        /// <summary>
        /// Computed with no notice of its own. UniformConfirmed and both commands raise it whenever
        /// one of its inputs changes.
        /// </summary>
        public bool RequestButtonEnabled { get => UniformConfirmed && !IsBusy; }

        /// <summary>
        /// Stores its inputs and builds the commands; no API call is made until a command runs.
        /// </summary>
        public AvailableJobOrderDetailsViewModel(AvailableJobOrder jobOrder, bool hasLocationPermission) : base(null)
        {
            this.JobOrder = jobOrder;
            this.HasLocationPermission = hasLocationPermission;
            this.app = App.Current;
            this.apiService = app.Services.ApiService;
            this.connectivityService = app.Services.ConnectivityService;

            RequestCommand = new Command(async () =>
            {
                try
                {
                    IsBusy = true;
                    // Raised right after IsBusy changes, so a bound button turns off while the
                    // call is in flight.
                    OnPropertyChanged(nameof(RequestButtonEnabled));
                    await this.connectivityService.ExecuteIfConnected(async () =>
                    {
                        var response = await this.apiService.RequestJobOrder(this.JobOrder.Id);

                        // Model errors are checked before the general error. Either one shows a
                        // fixed message and leaves Requested unchanged.
                        if (response.ModelErrors != null)
                        {
                            await App.Current.MainPage.DisplayAlert(TextResources.Alert_Title_Error, "The job cannot be requested at this time.", TextResources.OK);
                            return;
                        }

                        if (response.Error != null)
                        {
                            await App.Current.MainPage.DisplayAlert(TextResources.Alert_Title_Error, "An unexpected error occurred while requesting the job.", TextResources.OK);
                            return;
                        }

                        // Requested changes on the existing object rather than by replacing
                        // JobOrder, so a JobOrder notice is raised for views bound through it.
                        this.JobOrder.Requested = true;
                        OnPropertyChanged(nameof(JobOrder));
                        Analytics.TrackEvent("Requested Job");
                    });
                }
                finally
                {
                    // Resets on every path, including errors and no connection.
                    IsBusy = false;
                    OnPropertyChanged(nameof(RequestButtonEnabled));
                }
            });

            // Mirrors RequestCommand, setting Requested back to false on success, with the same
            // finally block that clears IsBusy and re-evaluates the button on every path.
            UnrequestCommand = new Command(async () =>
            {
                try
                {
                    IsBusy = true;
                    OnPropertyChanged(nameof(RequestButtonEnabled));
                    await this.connectivityService.ExecuteIfConnected(async () =>
                    {
                        var response = await this.apiService.UnrequestJobOrder(this.JobOrder.Id);

                        if (response.ModelErrors != null)
                        {
                            await App.Current.MainPage.DisplayAlert(TextResources.Alert_Title_Error, "The job cannot be unrequested at this time.", TextResources.OK);
                            return;
                        }

                        if (response.Error != null)
                        {
                            await App.Current.MainPage.DisplayAlert(TextResources.Alert_Title_Error, "An unexpected error occurred while unrequesting the job.", TextResources.OK);
                            return;
                        }

                        this.JobOrder.Requested = false;
                        OnPropertyChanged(nameof(JobOrder));
                        Analytics.TrackEvent("Unrequested Job");
                    });
                }
                finally
                {
                    IsBusy = false;
                    OnPropertyChanged(nameof(RequestButtonEnabled));
                }
            });
        }
    }
}
