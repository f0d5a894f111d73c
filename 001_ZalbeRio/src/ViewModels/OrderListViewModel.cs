/*
 * Loads the signed-in customer's order headers between StartDate and EndDate through the API and
 * copies them into the observable list the page binds to. The refresh command and direct callers
 * of GetDataAsync share one path. An error response is shown and leaves the previous list in
 * place, because the method returns before clearing it.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ZalbeRio.Abstractions;
using ZalbeRio.Models;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// The signed-in customer's orders within the date range.
    /// </summary>
    public class OrderListViewModel : BaseViewModel
    {
        private readonly App app;
        private readonly IApiService apiService;
        private DateTime startDate;
        private DateTime endDate;
        private bool searchedOnce;

        public DateTime StartDate
        {
            get { return startDate; }
            // Only the string form is announced, so a binding on StartDate itself gets no change
            // notice.
            set { startDate = value; OnPropertyChanged(nameof(StartDateString)); }
        }

        public DateTime EndDate
        {
            get { return endDate; }
            set { endDate = value; OnPropertyChanged(nameof(EndDateString)); }
        }

        public string StartDateString => StartDate.ToString("d");

        /// <summary>
        /// An open-ended search (DateTime.MaxValue) shows no end date.
        /// </summary>
        public string EndDateString => EndDate == DateTime.MaxValue ? string.Empty : EndDate.ToString("d");

        public ObservableCollection<OrderHeader> OrderHeaders { get; } = new ObservableCollection<OrderHeader>();

        public Command OrderHeaderRefreshCommand { get; }

        /// <summary>
        /// This is true before the first successful load, so the empty state stays hidden until a
        /// search has actually returned no orders.
        /// </summary>
        public bool HasOrders => OrderHeaders.Count > 0 || !searchedOnce;

        public OrderListViewModel() : base(null)
        {
            this.app = App.Current;
            this.apiService = app.Services.ApiService;

            OrderHeaderRefreshCommand = new Command(async () => await GetDataAsync());
        }

        public async Task GetDataAsync()
        {
            IsBusy = true;
            var response = await apiService.GetOrderHeadersAsync(StartDate, EndDate);
            IsBusy = false;

            if (await ShowErrorsAsync(response))
            {
                return;
            }

            searchedOnce = true;
            OrderHeaders.Clear();
            // A null OrderHeaders in the response is treated as no orders.
            foreach (var orderHeader in response.OrderHeaders ?? new OrderHeader[0])
            {
                OrderHeaders.Add(orderHeader);
            }

            // HasOrders is computed, and the collection's own events do not cover it, so its
            // change is raised here.
            OnPropertyChanged(nameof(HasOrders));
        }
    }
}
