using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using System;
using System.Text;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// Edits one time slip's clock-in, clock-out and break, then confirms it through the API.
    /// </summary>
    public class TimeConfirmationViewModel : BaseViewModel
    {
        OrderFullfillment orderFullfillment;
        TimeSpan timeIn;
        TimeSpan timeOut;
        double breakDuration;
        string comments;
        Command sendCommand;

        readonly App app;
        readonly IApiService apiService;

        // These properties are publicly accessible and read-only.
        public OrderFullfillment OrderFullfillment { get { return orderFullfillment; } }
        public string Employee { get { return orderFullfillment.Employee; } }

       /// <summary>
       /// Throws when ShiftStart is null; LoadData also needs ShiftStart or TimeIn, and ShiftEnd or
       /// TimeOut.
       /// </summary>
       public DateTime Date { get { return orderFullfillment.ShiftStart.Value.Date; } }

        // TimeIn is a TimeSpan (time of day) with a public 'set'.
        public TimeSpan TimeIn
        {
            get { return timeIn; }
            set
            {
                timeIn = value;
                // Notifications are posted to the main thread, so a setter called from a
                // background thread can still update bindings.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Explicitly trigger notifications for the UI elements bound to these properties.
                    OnPropertyChanged(nameof(TimeIn));
                    OnPropertyChanged(nameof(ShiftHours));
                    OnPropertyChanged(nameof(TotalHours));
                });
            }
        }

        // this is the same as TimeIn except is represents TimeOut.
        public TimeSpan TimeOut
        {
            get { return timeOut; }
            set
            {
                timeOut = value;
                // Device.BeginInvokeOnMainThread() is used to ensure the following code is run on the main UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    OnPropertyChanged(nameof(TimeOut));
                    OnPropertyChanged(nameof(ShiftHours));
                    OnPropertyChanged(nameof(TotalHours));
                });
            }
        }

        // same as TimeIn and TimeOut, this property represents the break duration (in hours) and is also editable by the driver.
        public double BreakDuration
        {
            get { return breakDuration; }
            set
            {
                breakDuration = value;
                Device.BeginInvokeOnMainThread(() =>
                {
                    OnPropertyChanged(nameof(BreakDuration));
                    OnPropertyChanged(nameof(TotalHours));
                });
            }
        }

        // this property is calculated based on the TimeIn and TimeOut properties.
        public double ShiftHours
        {
            get
            {
                // round to nearest 15 minutes.
                return Math.Round(WorkedHours * 4, MidpointRounding.ToEven) / 4;
            }
        }

        // this property is calculated based on the TimeIn, TimeOut, and BreakDuration properties.
        public double TotalHours
        {
            get
            {
                // round to nearest 15 minutes.
                return Math.Round((WorkedHours - BreakDuration) * 4, MidpointRounding.ToEven) / 4;
            }
        }

        // Clock-in to clock-out on the dates Send stores, so a shift past midnight counts forward.
        double WorkedHours => ((orderFullfillment.TimeOut ?? orderFullfillment.ShiftEnd)?.Date + timeOut - ((orderFullfillment.TimeIn ?? orderFullfillment.ShiftStart)?.Date + timeIn))?.TotalHours ?? 0;

        // [Optional] Comments property has a public getter and setter.
        public string Comments
        {
            get { return comments; }
            set
            {
                comments = value;
                OnPropertyChanged();
            }
        }
        public Command SendCommand { get { return sendCommand; } }


        public void LoadData(OrderFullfillment of)
        {

            orderFullfillment = of;

            // Recorded times win; otherwise the scheduled shift times fill the editors.
            TimeIn = orderFullfillment.TimeIn?.TimeOfDay ?? orderFullfillment.ShiftStart.Value.TimeOfDay;
            // The setter already posts this notification; this call raises it at once so the first
            // binding sees the value.
            OnPropertyChanged(nameof(TimeIn));

            TimeOut = orderFullfillment.TimeOut?.TimeOfDay ?? orderFullfillment.ShiftEnd.Value.TimeOfDay;
            OnPropertyChanged(nameof(TimeOut));

            OnPropertyChanged(nameof(Employee));
            OnPropertyChanged(nameof(Date));

            // With no recorded break a default of half an hour is assumed.
            BreakDuration = orderFullfillment.BreakDuration ?? 0.5;

            Comments = of.Comments;

        }

        public TimeConfirmationViewModel(OrderFullfillment orderFullfillment) : base(null)
        {

            if (orderFullfillment == null)
            {
                throw new ArgumentNullException(nameof(orderFullfillment));
            }

            // throws Exception if App.Current is null.
            app = App.Current;

            apiService = app.Services.ApiService;


            LoadData(orderFullfillment);

            // we create a command for the 'Send' button/action to call.
            sendCommand = new Command(Send, CanSend);
        }

        // this is the action method that will be called by clicking the Send button (since Send() is passed as a parameter to the Command constructor).
        async void Send()
        {
            // we are about to make an HTTP request to the API, so we set IsBusy to true. This triggers UI elements to be shown.
            IsBusy = true;

            // update the orderFullfillment entity by modifying the fields that the driver can edit.
            orderFullfillment.TimeIn = (orderFullfillment.TimeIn ?? orderFullfillment.ShiftStart)?.Date + TimeIn;
            // Clock-out keeps its own date, so a shift ending after midnight stays on the next
            // day.
            orderFullfillment.TimeOut = (orderFullfillment.TimeOut ?? orderFullfillment.ShiftEnd)?.Date + TimeOut;
            // A zero break is stored as 0, so it does not read back as the half-hour default that
            // a missing break gets on the next load.
            if (BreakDuration == 0)
            {
                orderFullfillment.BreakDuration = 0;
            }
            else
            {
                orderFullfillment.BreakDuration = BreakDuration;
            }
            orderFullfillment.Comments = Comments;

            // The slip is marked confirmed before sending and stays so locally even when the
            // request fails.
            orderFullfillment.TimeConfirmed = true;

            // we await the HTTP request because it is presumably time-consuming and async is better.
            HttpResponse response = await apiService.UpdateFullfillmentAsync(orderFullfillment);

            // On success IsBusy stays set; the page is popped instead of clearing it.
            if (response.HasErrors == false)
            {
                // analytics: track this action.
                Analytics.TrackEvent("Approved Time Slip", null);

                // send the user back to the previous screen.
                await app.RootPage.Detail.Navigation.PopAsync();
            }
            else
            {
                // hide the busy UI elements first.
                IsBusy = false;

                // now display the error that is returned.
                if (response.ModelErrors != null && response.ModelErrors.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("Please fix the following issues and try again:");
                    foreach (var v in response.ModelErrors.Values)
                    {
                        sb.AppendLine(v.Message);
                    }
                    await App.Current.MainPage.DisplayAlert("Form Has Errors", sb.ToString(), TextResources.OK);
                }
                else
                {
                    await app.MainPage.DisplayAlert(TextResources.Alert_Title_Error, "An unexpected error occurred while confirming the timeslip. Please try again in a moment.", TextResources.OK);
                }
            }
        }

        bool CanSend()
        {
            return true;
        }

    }
}
