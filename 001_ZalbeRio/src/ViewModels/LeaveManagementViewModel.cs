/*
 * Builds a time-off request from a date range and a reason and posts it through the API service.
 * Changing either date also notifies Days, which the command checks and then sends along with the
 * dates. A successful send clears only the reason.
 */
using System;
using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// A time-off request for the signed-in employee; Days counts both the first and the last
    /// day.
    /// </summary>
    public class LeaveManagementViewModel : BaseViewModel
    {
        private readonly App app;
        private readonly IApiService apiService;
        /// <summary>
        /// Both dates start at today's local date with the time at midnight, so Days starts at 1.
        /// </summary>
        private DateTime startDate = DateTime.Now.Date;
        private DateTime endDate = DateTime.Now.Date;
        private string reason;

        public DateTime StartDate
        {
            get { return startDate; }
            set { startDate = value; OnPropertyChanged(); OnPropertyChanged(nameof(Days)); }
        }

        public DateTime EndDate
        {
            get { return endDate; }
            set { endDate = value; OnPropertyChanged(); OnPropertyChanged(nameof(Days)); }
        }

        /// <summary>
        /// Counts whole days inclusively. Starting on the 3rd and ending on the 5th gives 2 + 1 =
        /// 3, the same day gives 1, and an end before the start gives 0 or less, which the command
        /// rejects.
        /// </summary>
        public int Days => (EndDate.Date - StartDate.Date).Days + 1;

        public string Reason
        {
            get { return reason; }
            set { reason = value; OnPropertyChanged(); }
        }

        public Command PlaceOrderCommand { get; }

        public LeaveManagementViewModel() : base(null)
        {
            this.app = App.Current;
            this.apiService = app.Services.ApiService;

            PlaceOrderCommand = new Command(async () =>
            {
                if (Days < 1 || string.IsNullOrWhiteSpace(Reason))
                {
                    await app.MainPage.DisplayAlert(TextResources.Alert_Title_InvalidRequest, "Please choose an end date on or after the start date and give a reason.", TextResources.OK);
                    return;
                }

                IsBusy = true;
                var response = await apiService.CreateLeaveRequest(new LeaveRequestModel { StartDate = StartDate, EndDate = EndDate, Days = Days, Reason = Reason });
                IsBusy = false;

                if (await ShowErrorsAsync(response))
                {
                    return;
                }

                // A response without errors can still report res as false; that case gets the
                // general error alert and leaves the form unchanged.
                if (!response.res)
                {
                    await app.MainPage.DisplayAlert(TextResources.Alert_Title_Error, TextResources.Alert_Message_Error_General, TextResources.OK);
                    return;
                }

                await app.MainPage.DisplayAlert(TextResources.Success, "Your time off request was sent.", TextResources.OK);
                Reason = null;
            });
        }
    }
}
