/*
 * Loads the signed-in customer's summary and exposes its counts to the dashboard, along with two
 * commands that open current orders or unconfirmed time slips. LoadDataAsync must be called to
 * fill it, since the constructor only builds the commands. After each load it raises notices for
 * the derived properties and re-evaluates the time-slip command's CanExecute, because those values
 * are read from Summary and do not notify on their own.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using ZalbeRio.Pages;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    public class CustomerDashboardViewModel : BaseViewModel
    {
        private CustomerSummary summary;
        private int filledOrders;
        private int openOrders;

        private readonly App app;
        private readonly IApiService apiService;
        private readonly IIdentityService identityService;
        private readonly IConnectivityService connectivityService;

        /// <summary>
        /// Replacing Summary does not by itself notify HasShifts or UnconfirmedTimeslips;
        /// LoadDataAsync raises those after each assignment.
        /// </summary>
        public CustomerSummary Summary
        {
            get => summary;
            set
            {
                summary = value;
                OnPropertyChanged(nameof(Summary));
                OnPropertyChanged("OpenKeyText");
                OnPropertyChanged("FilledKeyText");
            }
        }

        /// <summary>
        /// With a null summary both lifted comparisons are false, so HasShifts is false before the
        /// first load.
        /// </summary>
        public bool HasShifts => summary?.FilledOrders > 0 || summary?.OpenOrders > 0;

        public int FilledOrders
        {
            get => filledOrders;
            set
            {
                filledOrders = value;
                OnPropertyChanged(nameof(FilledOrders));
            }

        }

        public int OpenOrders
        {
            get => openOrders;
            set
            {
                openOrders = value;
                OnPropertyChanged(nameof(OpenOrders));
            }

        }

        /// <summary>
        /// Reads 0 until a summary is loaded.
        /// </summary>
        public int UnconfirmedTimeslips => Summary?.UnconfirmedTimeSlips ?? 0;

        public Command ViewUnsignedSlipsCommand { get; }
        public Command ViewCurrentShiftsCommand { get; }

        public CustomerDashboardViewModel() : base(null)
        {
            this.app = App.Current;
            this.apiService = app.Services.ApiService;
            this.identityService = app.Services.IdentityService;
            this.connectivityService = app.Services.ConnectivityService;

            // Opens the order list from today's midnight, with DateTime.MaxValue as an open end
            // date.
            ViewCurrentShiftsCommand = new Command(async () =>
            {
                await this.connectivityService.ExecuteIfConnected(async () =>
                {
                    var orderListPage = new OrderListPage();
                    orderListPage.SetDates(DateTime.Now.Date, DateTime.MaxValue);
                    await app.RootPage.Detail.Navigation.PushAsync(orderListPage);
                });
            });

            // Enabled only when the summary has more than zero unconfirmed slips; ChangeCanExecute
            // in LoadDataAsync re-checks this after each load.
            ViewUnsignedSlipsCommand = new Command(async () =>
            {
                await this.connectivityService.ExecuteIfConnected(async () =>
                {
                    var page = new TimeConfirmationsPage();
                    await app.RootPage.Detail.Navigation.PushAsync(page);
                });
            }, () => Summary?.UnconfirmedTimeSlips > 0);
        }

        public async Task LoadDataAsync()
        {
            this.IsBusy = true;

            // The customer is looked up by the identity service's Id, converted to a string.
            var response = await this.apiService.GetCustomerSummaryAsync(this.identityService.Id.ToString());
            if (response.HasErrors)
            {
                await App.Current.MainPage.DisplayAlert(TextResources.Alert_Title_Error, "Server could not find summary.", TextResources.OK);
                // An empty summary replaces the old one so the dashboard shows zeros, with the
                // order counts and the command state refreshed to match.
                this.Summary = new CustomerSummary();
                FilledOrders = 0;
                OpenOrders = 0;
                OnPropertyChanged(nameof(HasShifts));
                OnPropertyChanged("HasUnconfirmedTimeslips");
                OnPropertyChanged(nameof(UnconfirmedTimeslips));
                ViewUnsignedSlipsCommand.ChangeCanExecute();
                this.IsBusy = false;
                return;
            }

            this.Summary = response.CustomerSummary;
            // The counts are copied into their own properties so each one raises its own notice.
            FilledOrders = summary.FilledOrders;
            OpenOrders = summary.OpenOrders;

            OnPropertyChanged(nameof(HasShifts));
            OnPropertyChanged("HasUnconfirmedTimeslips");
            OnPropertyChanged(nameof(UnconfirmedTimeslips));
            ViewUnsignedSlipsCommand.ChangeCanExecute();

            this.IsBusy = false;
        }
    }
}
