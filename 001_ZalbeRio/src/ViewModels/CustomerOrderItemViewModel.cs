/*
 * Backs the page for one shift of a customer order. It loads the list of positions and the shift,
 * copies the shift's start, end, position and notes into editable bindable fields, and writes them
 * back to the API on update. LoadDataAsync must run before the commands are useful, because
 * CanEdit, CanUpdate and CanConfirmTime all read OrderFullfillment, which stays null until then.
 * Each editable setter re-evaluates UpdateCommand, and LoadData raises change notices for every
 * derived property after it swaps in a new shift. A successful cancel or update pops this page,
 * and confirming time pushes the confirmation page, all on the app's root navigation stack.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using ZalbeRio.Pages;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    public class CustomerOrderItemViewModel : BaseViewModel
    {
        #region Backing Fields

        /// <summary>
        /// Starts true, so the activity indicator shows from construction until the first
        /// LoadDataAsync finishes.
        /// </summary>
        private bool isLoading = true;
        private bool isUpdating;
        /// <summary>
        /// Date and time of day are kept apart for the pickers, and Update recombines them. They
        /// keep their default year-1 values when the loaded shift has no start or end.
        /// </summary>
        private DateTime startDate;
        private DateTime endDate;
        private TimeSpan endTime;
        private TimeSpan startTime;
        private Command updateCommand;
        private Guid selectedPositionId;
        private int selectedPositionIndex;
        private string customerNotes;
        private string employeeNotes;

        /// <summary>
        /// Used only to set the employee photo on the page's EmployeeImage after a shift loads.
        /// </summary>
        private readonly CustomerOrderItemPage page;
        private readonly App app;
        private readonly IApiService apiService;
        private readonly IPositionsService positionsService;

        #endregion
        #region Constructors
        public CustomerOrderItemViewModel(CustomerOrderItemPage page, Guid orderId, Guid orderItemId
            , INavigation navigation = null) : base(navigation)
        {
            this.page = page;
            app = App.Current;
            apiService = app.Services.ApiService;
            positionsService = app.Services.PositionsService;

            OrderId = orderId;
            OrderItemId = orderItemId;

            // Enabled only while CanConfirmTime holds; it is re-evaluated here and after each
            // LoadData.
            GoToTimeSlipCommand = new Command(
               execute: () => GoToTimeSlip(),
               canExecute: () => CanConfirmTime
           );

            GoToTimeSlipCommand?.ChangeCanExecute();

            // UpdateCommand exposes this field, and every editable setter below calls its
            // ChangeCanExecute so the button follows CanUpdate.
            updateCommand = new Command(
               execute: () => Update(),
               canExecute: () => CanUpdate()
            );

            updateCommand?.ChangeCanExecute();

        }
        #endregion
        #region Properties
        public ObservableCollection<Position> Positions { get; set; } = new ObservableCollection<Position>();
        public OrderFullfillment OrderFullfillment { get; private set; }
        /// <summary>
        /// Either flag keeps the indicator on, and both setters raise this property so bindings
        /// refresh.
        /// </summary>
        public bool ShowActivityIndicator
        {
            get => (isLoading || isUpdating);
        }
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
                OnPropertyChanged(nameof(ShowActivityIndicator));
            }
        }
        public bool IsUpdating
        {
            get => isUpdating;
            set
            {
                isUpdating = value;
                OnPropertyChanged(nameof(IsUpdating));
                OnPropertyChanged(nameof(ShowActivityIndicator));
                OnPropertyChanged(nameof(CanEdit));
            }
        }
        public string Time => OrderFullfillment?.Time;
        /// <summary>
        /// A SubmitSource of "ZalbeRio" reads as "Customer" and any other non-blank source as
        /// "RenreFen". A blank source, or no loaded shift, yields null.
        /// </summary>
        public string ConfirmedText
        {
            get
            {
                if (OrderFullfillment?.SubmitSource == "ZalbeRio")
                    return "Customer";

                if (!string.IsNullOrWhiteSpace(OrderFullfillment?.SubmitSource))
                    return "RenreFen";

                return null;
            }
        }
        /// <summary>
        /// The lifted comparison with a null ShiftStart is false, so a shift without a start can't
        /// be confirmed. A filled shift with no time record and no submit source becomes
        /// confirmable only once its start has passed.
        /// </summary>
        public bool CanConfirmTime
        {
            get
            {
                // Has the time not been confirmed and can it be?
                return (TimeConfirmed == false && IsFilled == true && string.IsNullOrWhiteSpace(OrderFullfillment?.SubmitSource)
                    && DateTime.Now > OrderFullfillment?.ShiftStart);
            }
        }
        public string Employee => OrderFullfillment?.Employee;
        public bool IsFilled => OrderFullfillment?.Filled ?? false;
        public bool IsCanceled => OrderFullfillment?.Canceled ?? false;
        /// <summary>
        /// Any non-blank TimeRecord counts as confirmed, so GoToTimeSlip writing a value flips this
        /// to true for that shift object.
        /// </summary>
        public bool TimeConfirmed => !string.IsNullOrWhiteSpace(OrderFullfillment?.TimeRecord);
        public string Status => OrderFullfillment?.Status;

        
        public DateTime StartDate
        {
            get => startDate;
            set
            {
                startDate = value;
                OnPropertyChanged(nameof(StartDate));
                updateCommand?.ChangeCanExecute();  // Call this method after the value is updated
            }
        }
        public DateTime EndDate
        {
            get => endDate;
            set
            {
                endDate = value;
                OnPropertyChanged(nameof(EndDate));
                updateCommand?.ChangeCanExecute();  // Call this method after the value is updated
            }
        }

        public TimeSpan EndTime
        {
            get => endTime;
            set
            {
                endTime = value;
                OnPropertyChanged(nameof(EndTime));
                updateCommand?.ChangeCanExecute();  // Call this method after the value is updated
            }
        }
        public TimeSpan StartTime
        {
            get => startTime;
            set
            {
                startTime = value;
                OnPropertyChanged(nameof(StartTime));
                updateCommand?.ChangeCanExecute();  // Call this method after the value is updated
            }
        }
        public Command GoToTimeSlipCommand { get; private set; }

        public Command UpdateCommand => updateCommand;

        public Guid SelectedPositionId
        {
            get => selectedPositionId;
            set
            {
                selectedPositionId = value;
                OnPropertyChanged(nameof(SelectedPositionId));
                updateCommand?.ChangeCanExecute();  // Call this method after the value is updated
            }
        }
        public int SelectedPositionIndex
        {
            get => selectedPositionIndex;
            set
            {
                selectedPositionIndex = value;
                OnPropertyChanged(nameof(SelectedPositionIndex));
                updateCommand?.ChangeCanExecute();  // Call this method after the value is updated
            }
        }
        /// <summary>
        /// False until a shift is loaded. A filled or canceled shift, or an update in flight, locks
        /// editing.
        /// </summary>
        public bool CanEdit
        {
            get => OrderFullfillment == null ? false
                : !OrderFullfillment.Filled && !OrderFullfillment.Canceled && !isUpdating;
        }
        /// <summary>
        /// With no shift loaded this shows 0.5. A loaded shift whose BreakDuration is null gives 0
        /// instead.
        /// </summary>
        public double BreakDuration => OrderFullfillment == null ? 0.5 : OrderFullfillment.BreakDuration.GetValueOrDefault();

        public double ShiftHours => OrderFullfillment?.ShiftHours ?? 0;
        public double TotalHours => OrderFullfillment?.TotalHours ?? 0;
        public Guid OrderId { get; private set; }
        public Guid OrderItemId { get; private set; }
        public string CustomerNotes
        {
            get => customerNotes;
            set
            {
                customerNotes = value;
                OnPropertyChanged(nameof(CustomerNotes));
            }
        }
        public string EmployeeNotes
        {
            get => employeeNotes;
            set
            {
                employeeNotes = value;
                OnPropertyChanged(nameof(EmployeeNotes));
            }
        }




        #endregion
        #region Methods
        /// <summary>
        /// Repoints the view model at another shift before reloading. LoadData then overwrites both
        /// ids with the ones the server returns.
        /// </summary>
        public async Task<OrderFullfillment> LoadDataAsync(Guid orderId, Guid orderItemId)
        {
            OrderId = orderId;
            OrderItemId = orderItemId;

            return await LoadDataAsync();
        }
        /// <summary>
        /// Positions are fetched first because LoadData looks up the shift's position in that list.
        /// The whole collection is replaced, so its change notice is raised by hand. The result is
        /// OrderFullfillment as LoadData left it, which is null when the server sent no shift,
        /// since the assignment happens before the first dereference throws.
        /// </summary>
        public async Task<OrderFullfillment> LoadDataAsync()
        {
            IsLoading = true;
            Positions = await positionsService.GetAsync();
            OnPropertyChanged(nameof(Positions));

            OrderFullfillmentResponse fullfillmentResponse = await apiService.GetOrderFullfillmentAsync(OrderId, OrderItemId);

            await LoadData(fullfillmentResponse.Fullfillment);

            IsLoading = false;

            return OrderFullfillment;
        }

        /// <summary>
        /// Copies a fetched shift into the bindable fields; any exception here is written to the
        /// console and shown as the general error.
        /// </summary>
        private async Task LoadData(OrderFullfillment of)
        {
            try
            {
                OrderFullfillment = of;

                // The server's ids replace the ones passed in, so later cancel and update calls
                // use what it returned.
                OrderId = of.OrderId;
                OrderItemId = of.Id;

                CustomerNotes = of.CustomerNotes;
                EmployeeNotes = of.EmployeeNotes;

                // A missing ShiftStart becomes default(DateTime) and is skipped, which leaves the
                // earlier StartDate and StartTime in place. A shift starting at 08:15 gives a
                // StartDate at midnight of that day and a StartTime of 08:15.
                var startDateTime = of.ShiftStart.GetValueOrDefault();
                if (startDateTime != default(DateTime))
                {
                    StartDate = startDateTime.Date;
                    StartTime = startDateTime.TimeOfDay;
                }

                var endDateTime = of.ShiftEnd.GetValueOrDefault();
                if (endDateTime != default(DateTime))
                {
                    EndDate = endDateTime.Date;
                    EndTime = endDateTime.TimeOfDay;
                }


                // A missing PositionId becomes Guid.Empty, which CanUpdate rejects until a
                // position is chosen. The index is looked up in the same Positions list, so a
                // bound list control shows the matching entry.
                SelectedPositionId = OrderFullfillment.PositionId.GetValueOrDefault();
                var position = Positions.FirstOrDefault(p => p.Id == selectedPositionId);
                SelectedPositionIndex = Positions.IndexOf(position);

                // OrderFullfillment's setter raises nothing, so it and every property derived from
                // it are announced here.
                OnPropertyChanged(nameof(Status));
                OnPropertyChanged(nameof(OrderFullfillment));
                OnPropertyChanged(nameof(CanEdit));
                OnPropertyChanged(nameof(CanConfirmTime));
                OnPropertyChanged(nameof(Employee));
                OnPropertyChanged(nameof(TimeConfirmed));
                OnPropertyChanged(nameof(Time));
                OnPropertyChanged(nameof(TotalHours));
                OnPropertyChanged(nameof(BreakDuration));
                OnPropertyChanged(nameof(ConfirmedText));
                OnPropertyChanged(nameof(ShiftHours));

                // Both canExecute checks read the new shift, so they are re-evaluated only after
                // every field above is set.
                updateCommand?.ChangeCanExecute();
                GoToTimeSlipCommand?.ChangeCanExecute();

                // The photo is fetched last, so the editable fields are already filled while it
                // downloads.
                if (of.EmployeeId.HasValue)
                {
                    ProfileImageResponse profileImageResponse = await apiService.GetEmployeeProfileImageAsync(of.EmployeeId.Value);
                    if (profileImageResponse.ProfileImage != null)
                    {

                        string imageDataUri = profileImageResponse.ProfileImage.ImageDataUri;

                        // Everything after the "base64," marker is the encoded payload; skipping
                        // the marker's 7 characters reaches it. A URI without the marker leaves
                        // the image unchanged. Invalid Base64 throws FormatException, which lands
                        // in the catch below. The stream factory opens a new MemoryStream over the
                        // same bytes each time the image source asks for one.
                        int startIndex = imageDataUri.IndexOf("base64,");
                        if (startIndex > -1)
                        {
                            var base64Image = imageDataUri.Substring(startIndex + 7);

                            // Convert the Base64 string to a byte array
                            byte[] imageBytes = Convert.FromBase64String(base64Image);

                            // Set the ImageSource
                            page.EmployeeImage.Source = ImageSource.FromStream(() => new MemoryStream(imageBytes));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An error occurred: {ex.Message}");
                await app.MainPage.DisplayAlert(TextResources.Alert_Title_Error, TextResources.Alert_Message_Error_General, TextResources.OK);
            }

        }

        public async Task CancelAsync()
        {
            // Blocks cancelling a shift dated today or tomorrow. With today as D, a StartDate of
            // D+1 fails this check and D+2 passes. Comparing whole dates works because StartDate
            // holds midnight.
            if (StartDate <= DateTime.Now.Date.AddDays(1))
            {
                await app.MainPage.DisplayAlert(TextResources.Alert_InvalidShiftCancelTime_Title, TextResources.Alert_InvalidShiftCancelTime, TextResources.OK);
                return;
            }

            var result = await app.MainPage.DisplayAlert(TextResources.Alert_Title_Confirm, TextResources.Alert_Message_Remove_Order_Item, TextResources.Yes, TextResources.No);

            if (!result)
                return;

            // Locks editing during the call. On success the page is popped with IsUpdating still
            // set; only the failure path clears it.
            IsUpdating = true;
            var response = await apiService.CancelOrderItemAsync(OrderId, OrderFullfillment.Id);

            if (!response.HasErrors)
            {
                Analytics.TrackEvent("Cancelled Order Item");
                await app.RootPage.Detail.Navigation.PopAsync();
            }
            else
            {
                IsUpdating = false;
                await app.MainPage.DisplayAlert(TextResources.Alert_Title_Error, TextResources.Alert_Message_Error_Unable_To_Remove_Order_Item, TextResources.OK);
            }
        }

        private void GoToTimeSlip()
        {
            // The TimeRecord is set on the same object that the confirmation page receives, so
            // TimeConfirmed reads true for it from then on.
            OrderFullfillment.TimeRecord = "ZalbeRio";
            app.RootPage.Detail.Navigation.PushAsync(new TimeConfirmationPage(OrderFullfillment));
        }


        /// <summary>
        /// async void because it runs from UpdateCommand. The edits are written into the loaded
        /// shift object before the API call, so that object keeps them even when the update fails.
        /// </summary>
        private async void Update()
        {

            if (OrderFullfillment == null)
                return;

            IsUpdating = true;
            // Seconds are dropped: a StartTime of 09:30:45 on the chosen date becomes 09:30:00 on
            // that date.
            OrderFullfillment.ShiftStart = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day
                            , StartTime.Hours, StartTime.Minutes, 0);
            OrderFullfillment.ShiftEnd = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day
                , EndTime.Hours, EndTime.Minutes, 0);
            OrderFullfillment.PositionId = SelectedPositionId;
            // The position title is copied alongside its id. An id that isn't in Positions leaves
            // the title null.
            OrderFullfillment.Position = Positions.FirstOrDefault(p => p.Id == SelectedPositionId)?.Title;
            OrderFullfillment.CustomerNotes = CustomerNotes;
            OrderFullfillment.EmployeeNotes = EmployeeNotes;

            var response = await apiService.UpdateFullfillmentAsync(OrderFullfillment);

            if (response.HasErrors)
            {
                IsUpdating = false;
                await app.RootPage.DisplayAlert(TextResources.Alert_Title_Error, TextResources.Alert_Message_Error_Fullfillment_Update_Failed, TextResources.OK);
            }
            else
            {
                // Compares against now plus one day. A shift starting 20 hours from now shows the
                // notice, and one 30 hours out does not. The same flag goes into the analytics
                // event.
                var within24Hours = OrderFullfillment.ShiftStart <= DateTime.Now.AddDays(1);

                if (within24Hours)
                {
                    await app.MainPage.DisplayAlert("24hr Order Notice", "Thank you for your order. We will do our best to fulfill orders placed within 24hrs of the shift start time. Please call if you do not see the shift filled.", TextResources.OK);
                }
                
                Analytics.TrackEvent("Updated Order Item"
                    , new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "Within24Hours", within24Hours.ToString() }
                    }
                    );
                
                await app.RootPage.Detail.Navigation.PopAsync();
            }

        }

        private bool CanUpdate()
        {
            // Valid if
            // 1) CanEdit
            // 2) Selected Position
            // 3) Shift Start date not before today and not after Shift End
            // 4) Shift start < Shift End (Date and Time)
            var valid = true;

            if (!CanEdit)
                valid = false;

            if (selectedPositionId == Guid.Empty)
                valid = false;

            // Only dates are compared, so a shift starting earlier today still passes. The default
            // year-1 StartDate of a shift loaded without a start fails.
            if (StartDate.Date < DateTime.Now.Date)
                valid = false;

            // Both values are at midnight, so same-day shifts pass here and are left to the time
            // check below.
            if (StartDate > EndDate)
                valid = false;

            // Each time is taken on its own date, so a shift running past midnight onto the next
            // date counts as valid here.
            if (StartDate.Date + StartTime >= EndDate.Date + EndTime)
                valid = false;

            // Every check runs, and any failing one makes the result false.
            return valid;
        }

        #endregion
    }
}
