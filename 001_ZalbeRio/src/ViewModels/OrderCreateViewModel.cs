/*
 * Collects shift requests as WeeklyItems and sends them in one API call. The call either creates a
 * new order or adds to the order passed to the constructor. AddItemAsync checks the form, appends
 * one item and resets the position, quantity and notes, but keeps the dates and times so the next
 * item can reuse them. PlaceOrderAsync first takes in the item still in the form, then calls
 * CreateOrder or AddToOrderAsync, empties the list and, on success, navigates back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using ZalbeRio.Pages;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// Builds the weekly items of a new order, or of the shifts added to an existing one. Add
    /// More keeps the filled-in item and clears the form for the next; Place Order sends them
    /// all together with the one still in the form.
    /// </summary>
    public class OrderCreateViewModel : BaseViewModel
    {
        private readonly App app;
        private readonly IApiService apiService;
        private readonly OrderHeader orderHeader;
        private readonly List<WeeklyItems> items = new List<WeeklyItems>();
        private int quantity = 1;
        private Guid selectedPositionId;
        /// <summary>
        /// Both dates default to today at midnight. AddItemAsync does not reset them, so
        /// consecutive items keep the same range unless the user changes it.
        /// </summary>
        private DateTime startDate = DateTime.Now.Date;
        private DateTime endDate = DateTime.Now.Date;
        /// <summary>
        /// The default shift runs from 08:00 to 16:00. Only the time of day counts, since
        /// AddItemAsync adds it to StartDate.
        /// </summary>
        private TimeSpan startTime = new TimeSpan(8, 0, 0);
        private TimeSpan endTime = new TimeSpan(16, 0, 0);
        private string customerNotes;
        private string employeeNotes;

        public ObservableCollection<Position> Positions { get; set; }

        public int Quantity
        {
            get { return quantity; }
            set { quantity = value; OnPropertyChanged(); }
        }

        public Guid SelectedPositionId
        {
            get { return selectedPositionId; }
            set { selectedPositionId = value; OnPropertyChanged(); }
        }

        public DateTime StartDate
        {
            get { return startDate; }
            set { startDate = value; OnPropertyChanged(); }
        }

        public DateTime EndDate
        {
            get { return endDate; }
            set { endDate = value; OnPropertyChanged(); }
        }

        public TimeSpan StartTime
        {
            get { return startTime; }
            set { startTime = value; OnPropertyChanged(); }
        }

        public TimeSpan EndTime
        {
            get { return endTime; }
            set { endTime = value; OnPropertyChanged(); }
        }

        public string CustomerNotes
        {
            get { return customerNotes; }
            set { customerNotes = value; OnPropertyChanged(); }
        }

        public string EmployeeNotes
        {
            get { return employeeNotes; }
            set { employeeNotes = value; OnPropertyChanged(); }
        }

        public Command AddItemCommand { get; }

        public Command PlaceOrderCommand { get; }

        /// <summary>
        /// With a null header, PlaceOrderAsync takes the CreateOrder branch and builds a new order
        /// instead of extending one.
        /// </summary>
        public OrderCreateViewModel() : this(null)
        {
        }

        public OrderCreateViewModel(OrderHeader orderHeader) : base(null)
        {
            this.app = App.Current;
            this.apiService = app.Services.ApiService;
            this.orderHeader = orderHeader;

            AddItemCommand = new Command(async () =>
            {
                // The count includes every item held so far, so the second successful Add More
                // reports "2 item(s) ready".
                if (await AddItemAsync())
                {
                    await app.MainPage.DisplayAlert(TextResources.Success, $"{items.Count} item(s) ready. Fill in the next one, then place the order.", TextResources.OK);
                }
            });
            PlaceOrderCommand = new Command(async () => await PlaceOrderAsync());
        }

        private async Task<bool> AddItemAsync()
        {
            string error = null;
            // The checks run in this order and only the first failure is shown. A form with
            // quantity 0 and no position reports only the quantity error.
            if (Quantity < 1)
                error = "Quantity must be at least 1.";
            else if (SelectedPositionId == Guid.Empty)
                error = "Please choose a position.";
            else if (EndDate.Date < StartDate.Date)
                error = "The end date must be on or after the start date.";

            if (error != null)
            {
                await app.MainPage.DisplayAlert(TextResources.Alert_Title_InvalidRequest, error, TextResources.OK);
                return false;
            }

            // Both shift times are anchored on the start date, while the run of days is carried by
            // StartDate and EndDate. For example, a start date of 3 May with 08:00 and 16:00 gives
            // ShiftStart 3 May 08:00 and ShiftEnd 3 May 16:00.
            items.Add(new WeeklyItems
            {
                PositionId = SelectedPositionId,
                StartDate = StartDate.Date,
                EndDate = EndDate.Date,
                ShiftStart = StartDate.Date + StartTime,
                ShiftEnd = StartDate.Date + EndTime,
                Quantity = Quantity,
                CustomerNotes = CustomerNotes,
                EmployeeNotes = EmployeeNotes
            });

            // Position, quantity and notes are cleared, but dates and times stay. The cleared
            // position is what PlaceOrderAsync reads as an untouched form.
            Quantity = 1;
            SelectedPositionId = Guid.Empty;
            CustomerNotes = null;
            EmployeeNotes = null;
            return true;
        }

        private async Task PlaceOrderAsync()
        {
            // A form left untouched after Add More adds nothing; otherwise it must be complete.
            if ((SelectedPositionId != Guid.Empty || items.Count == 0) && !await AddItemAsync())
                return;

            // By the check above, two items added with Add More and an empty form send two items.
            // No items and an empty form instead show the position error from AddItemAsync and
            // send nothing.
            IsBusy = true;
            // The pop and push below act on the navigation of the root page's Detail.
            var navigation = app.RootPage.Detail.Navigation;
            if (orderHeader == null)
            {
                var response = await apiService.CreateOrder(items);
                // The list is emptied before the error check, so after a failed call the items are
                // gone and must be entered again.
                items.Clear();
                IsBusy = false;
                if (await ShowErrorsAsync(response))
                    return;

                await app.MainPage.DisplayAlert(TextResources.Success, $"Order {response.OrderHeader.OrderNo} was placed.", TextResources.OK);
                // This page is popped and the new order's page pushed in its place, so Back from
                // the order page does not return to this form.
                await navigation.PopAsync();
                await navigation.PushAsync(new CustomerOrderPage(response.OrderHeader));
            }
            else
            {
                // For an existing order, the items go to that order's id, and the header passed in
                // supplies the order number for the message.
                var response = await apiService.AddToOrderAsync(orderHeader.OrderId, items);
                items.Clear();
                IsBusy = false;
                if (await ShowErrorsAsync(response))
                    return;

                await app.MainPage.DisplayAlert(TextResources.Success, $"The shifts were added to order {orderHeader.OrderNo}.", TextResources.OK);
                await navigation.PopAsync();
            }
        }
    }
}
