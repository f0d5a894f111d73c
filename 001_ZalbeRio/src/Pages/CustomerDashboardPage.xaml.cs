/*
 * Shows the customer dashboard by binding a CustomerDashboardViewModel to the page and offering
 * toolbar actions to create an order or place a phone call. The page can open a specific order in
 * two ways. The constructor does it when given an "orderId" parameter, and OnAppearing does it
 * when the app-wide Parameters dictionary holds an "orderFilled" event. OnAppearing dispatches on
 * the "eventType" entry of app.Parameters: it opens the filled order, opens time confirmations, or
 * otherwise loads the dashboard data. Handled entries are cleared from that shared dictionary so
 * the same event is not acted on again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZalbeRio.Abstractions;
using ZalbeRio.Extensions;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using ZalbeRio.ViewModels;

namespace ZalbeRio.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerDashboardPage : CustomerDashboardPageXaml {
        private bool firstOnAppearing;
        private readonly App app;
        private readonly IApiService apiService;
        private readonly IConnectivityService connectivityService;
        private readonly CustomerDashboardViewModel viewModel;


        public CustomerDashboardPage(Dictionary<string, object> parameters) {
            app = App.Current;
            apiService = app.Services.ApiService;
            connectivityService = app.Services.ConnectivityService;

            InitializeComponent();

            viewModel = new CustomerDashboardViewModel();

            // XAML bindings read from this view model, which LoadPageDataAsyc fills later through
            // viewModel.LoadDataAsync.
            BindingContext = viewModel;

            // Initialize the TooBarItem
            ToolbarItems.Add(new ToolbarItem("Create Order", "add.png",
                    async () => await connectivityService.ExecuteIfConnected(async () => await app.RootPage.Detail.Navigation.PushAsync(new OrderCreatePage())),
                    ToolbarItemOrder.Default, 0));

            ToolbarItems.Add(new ToolbarItem("Call RenreFen", "phone_white.png", async () => await PhoneUtils.CallRenreFen(), ToolbarItemOrder.Default, 0));

            // Parameters are optional; only a non-empty Guid under "orderId" opens an order, so
            // Guid.Empty counts as no order.
            if (parameters != null) {
                Guid orderId = parameters.GetGuid("orderId");

                if (orderId != Guid.Empty) {
                    LoadOrderAsync(orderId);
                }
            }

            firstOnAppearing = true;
        }

        protected async override void OnAppearing() {
            base.OnAppearing();

            // Check if app caused by a notification,
            Dictionary<string, object> parameters = app.Parameters;

            // Without an "eventType" entry the dashboard simply loads its data.
            if (parameters != null && parameters.Count > 0 && parameters.ContainsKey("eventType")) {
                string eventType = parameters["eventType"].ToString();

                // The two known events navigate instead of loading dashboard data, while any other
                // event value falls back to a normal load.
                switch (eventType) {
                    case "orderFilled":
                        if (parameters.ContainsKey("orderId")) {
                            Guid orderId = parameters.GetGuid("orderId");
                            // Clear happens only after the fetch returns. Without a connection there
                            // is no answer, so the parameters stay and the next appearance tries again.
                            OrderHeaderResponse response = await apiService.GetOrderHeaderAsync(orderId);
                            if (response == null) {
                                break;
                            }
                            // OnAppearing runs again when the user returns from the pushed page,
                            // so clearing here keeps the same event from reopening the order.
                            parameters.Clear();

                            if (!response.HasErrors) {
                                await Navigation.PushAsync(new CustomerOrderPage(response.OrderHeader));
                            } else {
                                await app.MainPage.DisplayAlert(TextResources.Alert_Title_Error, TextResources.Alert_Message_Error_GetOrder, TextResources.OK);
                            }
                        } else {
                            // A notification without an order id is cleared at once, so its alert
                            // appears only one time.
                            parameters.Clear();
                            await App.Current.MainPage.DisplayAlert(
                                TextResources.Alert_Title_Error,
                                TextResources.Alert_Message_Error_OrderId_Missing_From_Notification,
                                TextResources.OK);
                        }
                        break;

                    case "timeConfirmationsOverdue":
                         // Navigation goes through the root page's Detail stack, and parameters
                         // are cleared only after the push finishes.
                         await app.RootPage.Detail.Navigation.PushAsync(new TimeConfirmationsPage());
                         parameters.Clear();
                        break;

                    default:
                        await LoadPageDataAsyc();
                        break;

                }
            } else {
                await LoadPageDataAsyc();
            }

            firstOnAppearing = false;
        }

        /// <summary>
        /// The view model load runs inside connectivityService.ExecuteIfConnected.
        /// </summary>
        private async Task LoadPageDataAsyc() {
            await connectivityService.ExecuteIfConnected(async () => {
                await viewModel.LoadDataAsync();
            });
        }


        /// <summary>
        /// Unlike the "orderFilled" path, a null response here leads to the same error alert as an
        /// error response, and nothing is kept for a retry.
        /// </summary>
        private async Task LoadOrderAsync(Guid orderID) {
            OrderHeaderResponse order = await apiService.GetOrderHeaderAsync(orderID);

            // On errors, or with no answer for want of a connection, the user only gets an alert
            // and stays on the dashboard.
            if (order != null && !order.HasErrors) {
                await Navigation.PushAsync(new CustomerOrderPage(order.OrderHeader));
            }
            else {
                await app.MainPage.DisplayAlert(TextResources.Alert_Title_Error, TextResources.Alert_Message_Error_GetOrder, TextResources.OK);
            }
        }
    }
}
