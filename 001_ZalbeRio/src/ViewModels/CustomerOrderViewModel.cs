/*
 * Shows one customer order as its item summaries grouped by shift date, and runs the order-level
 * actions: refresh, copy, cancel, add items and call. LoadItemDataAsync fetches summaries through
 * GetItemsAsync, which turns any failure into an alert and an empty array. GenerateItemGroups then
 * buckets the summaries by the date of their shift start, and ItemGroups is replaced wholesale.
 * The CanAdd, CanCancel, CanCall and CanCopy flags combine IsNotBusy with the header's open state,
 * and CopyAsync raises their change notices around its busy period. Loading, cancelling, adding
 * and copying each return at once when no header is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using ZalbeRio.Pages;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    public class CustomerOrderViewModel : BaseViewModel
    {

        #region Backing Fields  
        private ObservableCollection<OrderItemGroup> itemGroups;
        private OrderHeader orderHeader;
        private Command copyCommand;
        private Command cancelCommand;
        private Command addCommand;
        private Command callCommand;
        private Command itemRefreshCommand;
        #endregion
        #region Services
        private readonly App app;
        private readonly IApiService apiService;
        private readonly IConnectivityService connectivityService;
        #endregion
        #region Properties
        public ObservableCollection<OrderItemGroup> ItemGroups
        {
            get => itemGroups;
            private set
            {
                itemGroups = value;
                OnPropertyChanged(nameof(ItemGroups));
            }
        }

        public OrderHeader OrderHeader
        {
            get => orderHeader;

            private set
            {
                orderHeader = value;
                OnPropertyChanged(nameof(OrderHeader));
            }
        }

        public Command CopyCommand => copyCommand;
        public Command CancelCommand => cancelCommand;
        public Command AddCommand => addCommand;
        public Command CallCommand => callCommand;
        public Command ItemRefreshCommand => itemRefreshCommand;

        /// <summary>
        /// Cancel and add need an open order as well as an idle view model, so a null header
        /// disables both.
        /// </summary>
        public bool CanCancel => IsNotBusy && orderHeader != null && orderHeader.IsOpen;
        public bool CanAdd => IsNotBusy && orderHeader != null && orderHeader.IsOpen;
        public bool CanCall => IsNotBusy;
        public bool CanCopy => IsNotBusy;

        #endregion
        #region Constructors
        /// <summary>
        /// No items are fetched here; they appear only after LoadItemDataAsync or
        /// ItemRefreshCommand runs.
        /// </summary>
        public CustomerOrderViewModel(OrderHeader orderHeader)
        {
            this.app = App.Current;
            apiService = app.Services.ApiService;
            this.connectivityService = app.Services.ConnectivityService;

            ItemGroups = new ObservableCollection<OrderItemGroup>();
            OrderHeader = orderHeader;
            OnPropertyChanged(nameof(OrderHeader));

            // Each command wraps its async method in an async lambda, so exceptions are not handed
            // back to whatever invoked the command.
            itemRefreshCommand = new Command(async () => await LoadItemDataAsync());
            copyCommand = new Command(async () => await CopyAsync());
            cancelCommand = new Command(async () => await CancelAsync());
            addCommand = new Command(async () => await AddToAsync());
            callCommand = new Command(async () => await PhoneUtils.CallRenreFen());
        }
        #endregion

        #region Methods 
        public async Task LoadItemDataAsync(OrderHeader orderHeader)
        {
            if (orderHeader == null)
                return;

            // The load is passed to connectivityService.ExecuteIfConnected. IsBusy is set and
            // cleared by posting to the main thread around the fetch.
            await connectivityService.ExecuteIfConnected(async () =>

            {
                Device.BeginInvokeOnMainThread(() => IsBusy = true);

                var orderItems = await GetItemsAsync(orderHeader);
                var itemGroups = GenerateItemGroups(orderItems);
                // A fresh collection replaces the old one, so the setter's change notice makes
                // bindings reload the groups.
                ItemGroups = new ObservableCollection<OrderItemGroup>(itemGroups);

                Device.BeginInvokeOnMainThread(() => IsBusy = false);
            });
        }

        public async Task LoadItemDataAsync()
        {
            await LoadItemDataAsync(OrderHeader);
        }

        /// <summary>
        /// Outcomes are checked in order: items, then a single error, then field errors, then a
        /// general message. Every failure ends by returning an empty array, so grouping always
        /// receives a valid input.
        /// </summary>
        private async Task<OrderItemSummary[]> GetItemsAsync(OrderHeader orderHeader)
        {

            if (orderHeader == null)
                return new OrderItemSummary[] { };

            OrderItemSummariesResponse response = await apiService.GetOrderItemSummariesAsync(orderHeader.OrderId);

            if (response.Items != null)
            {
                return response.Items;
            }
            else if (response.Error != null)
            {
                var error = response.Error;

                await app.MainPage.DisplayAlert(TextResources.Alert_Title_Error, error.Message, TextResources.OK);
            }
            else if (response.ModelErrors != null)
            {
                // Each field error becomes one line. For example, key Email with code REQUIRED and
                // message Missing gives "Field: Email; Error: REQUIRED - Missing".
                var modelErrors = response.ModelErrors
                    .Select(e => $"Field: {e.Key}; Error: {e.Value.Code} - {e.Value.Message}");

                var message = string.Join("\n", modelErrors);

                await app.MainPage.DisplayAlert(TextResources.Alert_Title_InvalidRequest, message, TextResources.OK);
            }
            else
            {
                await app.MainPage.DisplayAlert(TextResources.Alert_Title_Error, TextResources.Alert_Message_Error_General, TextResources.OK);
            }

            return new OrderItemSummary[] { };
        }

        private IEnumerable<OrderItemGroup> GenerateItemGroups(OrderItemSummary[] items)
        {
            var groups = new Dictionary<DateTime, OrderItemGroup>();

            foreach (var item in items)
            {
                // Items with no shift start fall under the date of default(DateTime). Two items
                // starting at 08:00 and 22:00 on the same day share one group.
                var date = item.ShiftStart.GetValueOrDefault().Date;

                if (!groups.ContainsKey(date))
                    groups.Add(date, new OrderItemGroup { Date = date });

                groups[date].Add(item);
            }

            return groups.Values;
        }

        public async Task CancelAsync()
        {
            if (orderHeader == null)
                return;

            // Uses the header's StartDate. An order starting tomorrow or earlier can't be
            // cancelled and only shows an alert.
            if (orderHeader.StartDate.Date <= DateTime.Now.Date.AddDays(1))
            {
                await app.MainPage.DisplayAlert(TextResources.Alert_InvalidOrderCancelTime_Title, TextResources.Alert_InvalidOrderCancelTime, TextResources.OK);
                return;
            }

            var result = await app.MainPage.DisplayAlert(TextResources.Alert_Title_Confirm, TextResources.Alert_Message_CancelOrder, TextResources.Yes, TextResources.No);

            if (!result)
                return;

            var response = await apiService.CancelOrderAsync(this.orderHeader.OrderId);

            if (!response.HasErrors)
            {
                Analytics.TrackEvent("Cancelled Order");
                // On success the order page is left.
                await app.RootPage.Detail.Navigation.PopAsync();
            }
            else
            {
                await app.MainPage.DisplayAlert(TextResources.Alert_Title_Error, TextResources.Alert_Message_Unable_To_Cancel_Order, TextResources.OK);
            }
        }

        public async Task AddToAsync()
        {
            if (orderHeader == null)
                return;

            // Opens the creation page seeded with this order's header, so new items join this
            // order.
            await app.RootPage.Detail.Navigation.PushAsync(new OrderCreatePage(orderHeader));
        }

        public async Task CopyAsync()
        {
            if (orderHeader == null)
                return;

            try
            {
                if (!await App.Current.MainPage.DisplayAlert(TextResources.Alert_Title_Confirm, TextResources.Alert_Message_Copy_Order_Confirmation, TextResources.Yes, TextResources.No))
                    return;

                // The Can flags derive from IsBusy, so each one is raised after IsBusy changes.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = true;
                    OnPropertyChanged(nameof(CanAdd));
                    OnPropertyChanged(nameof(CanCancel));
                    OnPropertyChanged(nameof(CanCall));
                    OnPropertyChanged(nameof(CanCopy));
                });

                var response = await apiService.CopyOrderAsync(orderHeader.OrderId);

                if (response.HasErrors)
                {
                    await App.Current.MainPage.DisplayAlert(TextResources.Alert_Title_Error, TextResources.Alert_Message_Error_Cannot_Copy_Order, TextResources.OK);
                }
                else
                {
                    Analytics.TrackEvent("Cloned Order");
                    await App.Current.MainPage.DisplayAlert(TextResources.Success, TextResources.Alert_Message_Copy_Order_Success, TextResources.View);

                    // The current page is popped before the copy's page is pushed. Going back then
                    // leads to the page that opened this order, not to the original order.
                    var page = new CustomerOrderPage(response.OrderHeader);
                    await app.RootPage.Detail.Navigation.PopAsync();
                    await app.RootPage.Detail.Navigation.PushAsync(page);
                }
            }
            catch (Exception)
            {
                await App.Current.MainPage.DisplayAlert(TextResources.Alert_Title_Error, TextResources.Alert_Message_Error_Cannot_Copy_Order, TextResources.OK);
            }
            finally
            {
                // This runs on every path, including declining the confirmation, so the flags are
                // restored even when nothing was copied.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                    OnPropertyChanged(nameof(CanAdd));
                    OnPropertyChanged(nameof(CanCancel));
                    OnPropertyChanged(nameof(CanCall));
                    OnPropertyChanged(nameof(CanCopy));
                });
            }
        }
        #endregion
    }
}
