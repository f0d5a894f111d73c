/*
 * Drives an employee's dashboard. It loads summary counts, the employee's next job and, for
 * drivers, the day's trip list from the API service, and exposes them as bindable properties and
 * commands. LoadDataAsync is the refresh entry point: it resets state, runs the loaders one after
 * another and reports failures with alerts. Raw JobOrder records are kept beside their
 * JobOrderViewModel copies because punching, location checks and the details page need the model.
 * Punch in and punch out first require the device to be within half a mile of a job address, then
 * call the API and update the local view model without reloading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using ZalbeRio.Pages;

using System.Text.Json;
using System.Text;
using Plugin.Connectivity;
using Nito.AsyncEx;
using Plugin.FirebasePushNotification;
using System.Collections.ObjectModel;
using ZalbeRio.ViewModels;
using Xamarin.Forms.Maps;

namespace ZalbeRio.ViewModels
{
    public class EmployeeDashboardViewModel : BaseViewModel
    {
        /// <summary>
        /// Raw record behind NextJob, taken from the first job order LoadNextJobAsync receives. It
        /// is null when no job was returned, which makes both punch commands return early.
        /// ValidateLocationAsync reads its Addresses, and the punch calls send its Id.
        /// </summary>
        private JobOrder nextJobOriginalData = null;
        /// <summary>
        /// Raw records from the last successful driver-list load. ShowDetail uses them to open the
        /// original JobOrder that matches a list entry's Id and return flag.
        /// </summary>
        private List<JobOrder> nextJobOriginalDataList = null;
        public Pin Pin { get; set; }
        private JobOrderViewModel nextJobViewModel = null;
        private ObservableCollection<JobOrderViewModel> nextJobViewModelList = null;

        /// <summary>
        /// Setting this raises change events for every property derived from it and re-queries both
        /// punch commands. Those commands are created in the constructor, so NextJob must not be
        /// assigned before they exist, or ChangeCanExecute would be called on a null command. The
        /// list flags are raised too, so their bindings refresh whenever the next job changes.
        /// </summary>
        public JobOrderViewModel NextJob
        {
            get { return nextJobViewModel; }
            set
            {
                nextJobViewModel = value;
                OnPropertyChanged(nameof(NextJob));
                OnPropertyChanged(nameof(HasNextJob));
                OnPropertyChanged(nameof(HasNextJobList));
                OnPropertyChanged(nameof(HasReturnJobList));

                OnPropertyChanged(nameof(CanPunchIn));
                OnPropertyChanged(nameof(CanPunchOut));
                OnPropertyChanged(nameof(CanPunchInOrOut));

                PunchInCommand.ChangeCanExecute();
                PunchOutCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// The loaders assign new list objects here, and LoadReturnDriverNextJobAsync appends to
        /// the current one. The auto-property setter raises no event, so callers raise NextJobList
        /// and HasNextJobList themselves after each assignment.
        /// </summary>
        public List<JobOrderViewModel> NextJobList { get; private set; } = new List<JobOrderViewModel>();
        public List<JobOrderViewModel> ReturnJobList { get; private set; } = new List<JobOrderViewModel>();

        private int todaysJobsCount;
        public int TodaysJobsCount
        {
            get { return todaysJobsCount; }
            set
            {
                todaysJobsCount = value;
                OnPropertyChanged(nameof(TodaysJobsCount));
            }
        }

        private int upcomingJobsCount;
        public int UpcomingJobsCount
        {
            get { return upcomingJobsCount; }
            set
            {
                upcomingJobsCount = value;
                OnPropertyChanged(nameof(UpcomingJobsCount));
            }
        }

        private int unReadNotificationsCount;

       
        private int overdueTimeslipsCount;
        /// <summary>
        /// Also raises HasOverdueTimeslips and re-queries ViewUnapprovedSlipsCommand, whose
        /// can-execute depends on this count being above zero. A count of 0 therefore disables that
        /// command.
        /// </summary>
        public int OverdueTimeslipsCount
        {
            get { return overdueTimeslipsCount; }
            set
            {
                overdueTimeslipsCount = value;
                OnPropertyChanged(nameof(OverdueTimeslipsCount));
                OnPropertyChanged(nameof(HasOverdueTimeslips));
                ViewUnapprovedSlipsCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Setting the count re-queries DashboardCountCommond. That command is built without a
        /// predicate, so it stays enabled regardless of the value.
        /// </summary>
        public int UnReadNotificationsCount
        {
            get { return unReadNotificationsCount; }
            set
            {
                unReadNotificationsCount = value;
                OnPropertyChanged(nameof(UnReadNotificationsCount));
                DashboardCountCommond.ChangeCanExecute();
            }
        }
        bool isNewDocAvailable;
        public bool IsNewDocAvailable
        {
            get { return isNewDocAvailable; }
            set { isNewDocAvailable = value;  OnPropertyChanged(nameof(IsNewDocAvailable)); }
        }

        public void DeleteClicked(object sender, EventArgs e)
        {
            var button = (Button)sender;


        }

        /// <summary>
        /// True while PunchInCommand runs, and punchingOut plays the same role for punch-out.
        /// LoadDataAsync checks both backing fields and skips the whole refresh, so a reload cannot
        /// replace NextJob in the middle of a punch.
        /// </summary>
        private bool punchingIn;
        public bool PunchingIn
        {
            get { return punchingIn; }
            set { punchingIn = value; OnPropertyChanged(nameof(PunchingIn)); }
        }

        private bool punchingOut;
        public bool PunchingOut
        {
            get { return punchingOut; }
            set { punchingOut = value; OnPropertyChanged(nameof(PunchingOut)); }
        }
        /// <summary>
        /// Trip state for StartTripCommond. True means the next tap sends a driver punch-in; false
        /// means it sends a driver punch-out. It starts true, and LoadDataAsync sets it back to
        /// true on every refresh.
        /// </summary>
        private bool isStartTrip = true;
        public bool IsStartTrip
        {
            get { return isStartTrip; }
            set { isStartTrip = value; OnPropertyChanged(nameof(IsStartTrip)); }
        } private bool isEndTrip;
        public bool IsEndTrip
        {
            get { return isEndTrip; }
            set { isEndTrip = value; OnPropertyChanged(nameof(IsEndTrip)); }
        }
        /// <summary>
        /// The driver-list loaders set this to true once the first returned job names this employee
        /// as driver or return driver. This class only ever assigns true to it.
        /// </summary>
        private bool isDriverApp;
        public bool IsDriverApp
        {
            get { return isDriverApp; }
            set { isDriverApp = value; OnPropertyChanged(nameof(IsDriverApp)); }
        }

        public bool HasOverdueTimeslips
        {
            get { return overdueTimeslipsCount > 0; }
        }

        public bool HasNextJob
        {
            get { return NextJob != null; }
        }
        public bool HasNextJobList
        {
            get { return NextJobList.Count() > 0; }
        }
        public bool HasReturnJobList
        {
            get { return ReturnJobList.Count() > 0; }
        }
        public bool CanPunchIn
        {
            get
            {
                // All five conditions must hold: a next job exists, it is not punched in, it is
                // not confirmed, its shift has not ended, and its start is less than 12 hours
                // away. Example: ShiftStart 18:00 with now at 07:00 gives 11 hours, so punch-in is
                // allowed; at 05:00 it is 13 hours and blocked. Once the shift has started the
                // difference is negative and passes, until DateTime.Now goes past ShiftEnd.
                if (NextJob != null && !NextJob.PunchedIn && !NextJob.IsConfirmed && (DateTime.Now <= NextJob.ShiftEnd) && (NextJob.ShiftStart - DateTime.Now).TotalHours < 12)
                {
                    return true;
                }
                return false;
            }
        }

        public bool CanPunchOut
        {
            get
            {
                // Punch-out needs a job that is punched in, unconfirmed and not yet punched out.
                // Unlike punch-in it has no time window, so it stays available after ShiftEnd.
                if (NextJob != null && NextJob.PunchedIn && !NextJob.IsConfirmed && !NextJob.PunchedOut)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Single flag for a view that shows one punch control. It is true when either action is
        /// currently allowed; when both are false, nothing can be punched.
        /// </summary>
        public bool CanPunchInOrOut
        {
            get { return CanPunchIn || CanPunchOut; }
        }
        public bool IsAccountPending
        {
            get { return identityService.IsPending; }
        }

        private string deviceToken;
        public string DeviceToken
        {
            get { return deviceToken; }
            set
            {
                deviceToken = value;
                OnPropertyChanged(nameof(DeviceToken));

            }
        }

        public Command TodaysJobsRefreshCommand { get; private set; }

        public Command ViewNextJobCommand { get; private set; }

        public Command ViewScheduleCommand { get; private set; }

        public Command ViewUnapprovedSlipsCommand { get; private set; }

        public Command SearchAvailableJobsCommand { get; private set; }
        public Command SearchUpCommingJobsCommand { get; private set; }

        public Command PunchInCommand { get; private set; }

        public Command PunchOutCommand { get; private set; }

        public Command StartTripCommond { get; private set; }

        public Command DashboardCountCommond { get; private set; }

        public Command GoNotifications { get; private set; }

        public Command ApplicantDocumentCommond { get; }


        private readonly App app = null;
        private readonly IApiService apiService = null;
        private readonly IIdentityService identityService = null;
        private readonly IConnectivityService connectivityService = null;


        /// <summary>
        /// The API, identity and connectivity services are read from App.Current rather than passed
        /// in. So this view model can only be built after the application object and its Services
        /// exist. Every command is created here, before any load can run.
        /// </summary>
        public EmployeeDashboardViewModel()
            : base(null)
        {
            app = App.Current;
            apiService = app.Services.ApiService;
            identityService = app.Services.IdentityService;
            connectivityService = app.Services.ConnectivityService;
            // Runs the full LoadDataAsync sequence. That method returns immediately while a punch
            // is in progress.
            TodaysJobsRefreshCommand = new Command(async () => await LoadDataAsync());

            ViewNextJobCommand = new Command((async () =>
            {
                // Does nothing until a next job has loaded. The details page receives the raw
                // JobOrder rather than the view model, together with the current
                // location-permission result.
                if (nextJobViewModel != null)
                {
                    var isLocationPermissionGranted = await JobOrderDetailsPage.CheckPermissionsAsync();
                    var page = new JobOrderDetailsPage(nextJobOriginalData, isLocationPermissionGranted);
                    await app.RootPage.Detail.Navigation.PushAsync(page);
                }
            }));

            ViewScheduleCommand = new Command(async () =>
            {
                var page = new JobListPage();
                // Shows jobs from today onward with no upper bound, using DateTime.MaxValue as the
                // end date.
                page.SetDates(DateTime.Today, DateTime.MaxValue);
                await app.RootPage.Detail.Navigation.PushAsync(page);
            });
            StartTripCommond = new Command(async () =>
            {
                // Both driver calls in this command punch the next job's trip; with no next job
                // there is none to punch.
                if (NextJob == null) return;
                Guid jobId = NextJob.Id;

                // isStartTrip being false means a trip is in progress, so this branch ends it. The
                // end time stored on NextJob comes from the server result, not from the device
                // clock; the 0 is passed to DriverPunchOut as given.
                if (!isStartTrip)
                {
                    await connectivityService.ExecuteIfConnected(async () =>
                    {

                        var result = await apiService.DriverPunchOut(jobId,0);
                        if (result.HasErrors) return;
                        NextJob.DriverPunchoutTime = result.DateTime;
                        NextJob.DriverPunchedOut = true;
                        OnPropertyChanged(nameof(NextJob.DriverPunchoutTime));
                        OnPropertyChanged(nameof(NextJob.DriverPunchedOut));

                        StartTripCommond.ChangeCanExecute();
                        // The trip flags flip only once the call has succeeded.
                        isStartTrip = true;
                        isEndTrip = false;
                        OnPropertyChanged(nameof(IsStartTrip));
                        OnPropertyChanged(nameof(IsEndTrip));
                    });
                }
                else
                {
                    // Start branch, taken while isStartTrip is true. A successful DriverPunchIn
                    // records the server time and the driver punch-in flag on NextJob. The flags
                    // then switch so that the next tap ends the trip.
                    await connectivityService.ExecuteIfConnected(async () =>
                    {
                        var result = await apiService.DriverPunchIn(jobId);
                        if (result.HasErrors) return;
                        NextJob.DriverPuncInTime = result.DateTime;
                        NextJob.DriverPunchedIn = true;
                        OnPropertyChanged(nameof(NextJob.DriverPunchedIn));
                        OnPropertyChanged(nameof(NextJob.DriverPuncInTime));
                        StartTripCommond.ChangeCanExecute();
                        isStartTrip = false;
                        isEndTrip = true;
                        OnPropertyChanged(nameof(IsStartTrip));
                        OnPropertyChanged(nameof(IsEndTrip));
                    });
                }
            });

            ViewUnapprovedSlipsCommand = new Command(async () =>
            {
                // Navigation runs only through the connectivity service. The second constructor
                // argument ties the command's enabled state to HasOverdueTimeslips, which is
                // re-evaluated each time OverdueTimeslipsCount is set.
                await connectivityService.ExecuteIfConnected(async () =>
                {
                    var page = new OverdueTimeSlipsPage();
                    await app.RootPage.Detail.Navigation.PushAsync(page);
                });
            }, () => HasOverdueTimeslips);
            // Reloads only the summary counts, not the job lists. The boolean result of
            // LoadSummaryAsync is discarded.
            DashboardCountCommond = new Command(async () =>
            {
                await LoadSummaryAsync();
            });

            // GoNotifications and the two search commands are plain navigation. Unlike
            // ViewUnapprovedSlipsCommand, they push their page without going through the
            // connectivity service.
            GoNotifications = new Command(async () =>
            {
                var page = new NotificationsListPage();
                await app.RootPage.Detail.Navigation.PushAsync(page);
            });
            SearchAvailableJobsCommand = new Command(async () =>
            {
                var page = new AvailableJobSearchPage();
                await app.RootPage.Detail.Navigation.PushAsync(page);
            });
            SearchUpCommingJobsCommand = new Command(async () =>
            {
                    var page = new UpCommmingJobSearchPage();
                    await app.RootPage.Detail.Navigation.PushAsync(page);
            });

            PunchInCommand = new Command(async () =>
            {
                // Both the raw record and its view model are needed: the raw record supplies the
                // Id and the addresses to check, and the view model receives the punch time.
                if (nextJobOriginalData == null || NextJob == null) return;

                // The try/finally clears PunchingIn and IsBusy on every exit. That includes the
                // early return when location validation fails and any exception from the API or
                // from an alert.
                try
                {
                    PunchingIn = true;
                    IsBusy = true;
                    // Location is checked before connectivity. ValidateLocationAsync shows its own
                    // alert on every failure path, so this line only needs to stop.
                    if (!await ValidateLocationAsync(nextJobOriginalData)) return;

                    await connectivityService.ExecuteIfConnected(async () =>
                    {
                        var result = await apiService.PunchIn(nextJobOriginalData.Id);
                        // Failure is detected here by result.Error alone. A CONFLICT code shows
                        // the server's own message to the user; any other code gets a generic
                        // retry message.
                        if(result.Error != null)
                        {
                            if (result.Error.Code == "CONFLICT")
                            {
                                await App.Current.MainPage.DisplayAlert(
                                "Cannot Punch In", result.Error.Message, TextResources.OK);
                            }
                            else
                            {
                                await App.Current.MainPage.DisplayAlert(
                                   TextResources.Alert_Title_Error,
                                   "Failed to punch in. Please try again later.",
                                   TextResources.OK);
                            }
                        }
                        else
                        {
                            // Success updates the view model in place instead of reloading.
                            // StartTime takes the server time and PunchedIn flips to true, which
                            // makes CanPunchIn false and, for an unconfirmed job, CanPunchOut
                            // true. Both commands are re-queried so their buttons follow.
                            NextJob.StartTime = result.DateTime;
                            NextJob.PunchedIn = true;

                            OnPropertyChanged(nameof(CanPunchIn));
                            OnPropertyChanged(nameof(CanPunchOut));
                            OnPropertyChanged(nameof(CanPunchInOrOut));


                            PunchInCommand.ChangeCanExecute();
                            PunchOutCommand.ChangeCanExecute();
                        }
                        
                       
                    });
                }
                finally
                {
                    PunchingIn = false;
                    IsBusy = false;
                }
            }, () =>
            {
                // This predicate is only re-evaluated when ChangeCanExecute is called, which the
                // NextJob setter and the success branches of both punch commands do.
                return CanPunchIn;
            });

            PunchOutCommand = new Command(async () =>
            {
                if (nextJobOriginalData == null || NextJob == null) return;

                try
                {
                    PunchingOut = true;
                    IsBusy = true;

                    // Date and time are compared. Example: punched in at 09:10 and now 09:25 gives
                    // 15 minutes, so the user must confirm. The absolute value means a punch-in 20
                    // minutes in the future also prompts.
                    if (Math.Abs((NextJob.StartTime - DateTime.Now).TotalMinutes) < 30)
                    {
                        var result = await App.Current.MainPage.DisplayAlert(
                            "Confirm Punch Out",
                            "Your punch in time was less than 30 minutes ago, are you sure you want to punch out?",
                            "Punch Out",
                            "Cancel");
                        // Cancelling the confirmation still passes through the finally block, so
                        // the busy flags reset. No location check or API call happens after a
                        // cancel.
                        if (!result) return;
                    }

                    // Location is validated only after the user confirms, so a cancelled punch-out
                    // never triggers the position lookup.
                    if (!await ValidateLocationAsync(nextJobOriginalData)) return;

                    await connectivityService.ExecuteIfConnected(async () =>
                    {
                        // NextJob.BreakEntry is sent with the punch-out. LoadNextJobAsync sets it
                        // to 0.5 for a job not yet punched out, and otherwise to the stored Break.
                        var result = await apiService.PunchOut(nextJobOriginalData.Id, NextJob.BreakEntry);
                        // The checks run in order: a CONFLICT error first, then model validation
                        // errors, then a generic message. Example: two model errors produce one
                        // alert containing the header line followed by one line per error message.
                        if (result.HasErrors)
                        {
                            if (result.Error != null && result.Error.Code == "CONFLICT")
                            {
                                await App.Current.MainPage.DisplayAlert(
                                "Cannot Punch Out", result.Error.Message, TextResources.OK);
                            }
                            else if (result.ModelErrors != null && result.ModelErrors.Count > 0)
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("Please fix the following issues and try again:");
                                foreach (var modelError in result.ModelErrors.Values)
                                {
                                    sb.AppendLine(modelError.Message);
                                }

                                await App.Current.MainPage.DisplayAlert(
                                "Cannot Punch Out", sb.ToString(), TextResources.OK);
                            }
                            else
                            {
                                await App.Current.MainPage.DisplayAlert(
                                   TextResources.Alert_Title_Error,
                                   "Failed to punch out. Please try again later.",
                                   TextResources.OK);
                            }

                        }
                        else
                        {
                            // Success stores the server's end time and marks the job punched out,
                            // which makes CanPunchOut false. CanPunchIn stays false because
                            // PunchedIn is still true.
                            NextJob.EndTime = result.DateTime;
                            NextJob.PunchedOut = true;

                            OnPropertyChanged(nameof(CanPunchIn));
                            OnPropertyChanged(nameof(CanPunchOut));
                            OnPropertyChanged(nameof(CanPunchInOrOut));

                            PunchInCommand.ChangeCanExecute();
                            PunchOutCommand.ChangeCanExecute();
                        }

                        
                    });
                }
                finally
                {
                    PunchingOut = false;
                    IsBusy = false;
                }
            }, () =>
            {
                return CanPunchOut;
            });
            // ApplicantDocument is async void, so executing the command does not wait for the
            // navigation to finish.
            ApplicantDocumentCommond = new Command(ApplicantDocument);
        }
        private async void ApplicantDocument()
        {
            IsBusy=true;
            var page = new ApplicantDoumentsPage();
           

           await app.RootPage.Detail.Navigation.PushAsync(page);
        }

        /// <summary>
        /// Refresh sequence. Summary, next job, driver list and the new-document flag are loaded
        /// one after another, not in parallel. A punch in progress makes the method return before
        /// it touches anything.
        /// </summary>
        public async Task LoadDataAsync()
        {
            if (punchingIn || punchingOut) return;

            IsBusy = true;
            // The trip flags are reset through their properties, so the UI sees them at once.
            IsStartTrip = true;
            IsEndTrip = false;
            // Fresh empty lists are assigned here without change events. The UI sees them once a
            // successful driver load raises NextJobList.
            NextJobList = new List<JobOrderViewModel>();
            ReturnJobList = new List<JobOrderViewModel>();
            // Only the summary and next-job results feed the error alerts. The driver-list result
            // is not kept, so a failed driver load shows no alert.
            bool loadedSummary = await LoadSummaryAsync();
            bool loadedNextJob = await LoadNextJobAsync();
            await LoadDriverNextJobAsync();
            // The service answer is copied into IsNewDocAvailable through its property, so the
            // change event fires with the new value.
            var IsDocAvailable = await IsNewApplicantDocumentsAvailable();
            if (IsDocAvailable == true)
            {
                IsNewDocAvailable = true;
            }
            else
            {
                IsNewDocAvailable = false;
            }
            // Unequal results mean exactly one of the two loads failed, which gives the
            // partial-data alert. The second test is reached only when both results are equal, so
            // it fires when both failed. Both succeeding shows nothing.
            if (loadedSummary != loadedNextJob)
            {
                await App.Current.MainPage.DisplayAlert(
                 TextResources.Alert_Title_Error,
                 "Failed to retrieve all dashboard information. Some information is still available. Please try again later for a complete dashboard.",
                 TextResources.OK);
            }
            else if (!loadedSummary && !loadedNextJob)
            {
                await App.Current.MainPage.DisplayAlert(
                 TextResources.Alert_Title_Error,
                 "Failed to retrieve dashboard information. Please try again later.",
                 TextResources.OK);
            }
            // The alerts above are awaited, so IsBusy is cleared only after any alert has been
            // dismissed.
            IsBusy = false;
        }

        /// <summary>
        /// Asks the API whether new applicant documents exist for the signed-in employee's Id, sent
        /// as a string. This method raises IsNewDocAvailable before the caller stores the answer,
        /// so the value is still the previous one at that moment. LoadDataAsync's assignment raises
        /// the event again.
        /// </summary>
        public async Task<bool> IsNewApplicantDocumentsAvailable()
        {
            Guid employeeID = identityService.Id;
            var res= await apiService.IsNewApplicantDocumentsAvailable(employeeID.ToString());
            OnPropertyChanged(nameof(IsNewDocAvailable));
            return res;
        }

        /// <summary>
        /// Returns true only when the summary call reports no errors. An error response or any
        /// thrown exception yields false; an exception's message is written to the console. Each
        /// count setter raises its own change event, and the overdue and notification setters also
        /// re-query their commands.
        /// </summary>
        private async Task<bool> LoadSummaryAsync()
        {
            
            try
            {
                Guid employeeID = identityService.Id;
                var response = await apiService.GetEmployeeSummaryAsync(employeeID.ToString());
                if (!response.HasErrors)
                {
                    var summary = response.Summary;
                    TodaysJobsCount = summary.TodaysJobsCount;
                    UpcomingJobsCount = summary.UpcomingJobsCount;
                    OverdueTimeslipsCount = summary.OverdueTimeslipsCount;
                    UnReadNotificationsCount = summary.UnReadNotificationsCount;
                    OnPropertyChanged(nameof(UnReadNotificationsCount));
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred: " + ex.Message);
            }
            return false;
        }
        private async Task<bool> LoadNextJobAsync()
        {
            try
            {
                // Requests job orders from today's midnight to tomorrow's midnight and uses only
                // the first one returned as the next job. The device token held by NewHomePage is
                // passed as the last argument.
                var response = await apiService.GetJobOrders(DateTime.Now.Date, DateTime.Now.Date.AddDays(1), 0, 1, true, false, false, NewHomePage.deviceTokenId);
                // An error response or a null JobOrders leaves NextJob untouched and returns
                // false. A successful but empty list clears NextJob and still returns true.
                if (!response.HasErrors && response.JobOrders != null)
                {
                    var nextJob = response.JobOrders.FirstOrDefault();
                    // Assigned before the null check, so the raw record becomes null together with
                    // NextJob when no job is returned.
                    nextJobOriginalData = nextJob;
                    if (nextJob != null)
                    {
                        // This copy leaves out driver data: Driver_id is Guid.Empty and
                        // IsDriverApp is false. BreakEntry is the stored break once the job is
                        // punched out, and 0.5 otherwise. A null Break becomes 0 through
                        // GetValueOrDefault.
                        NextJob = new JobOrderViewModel
                        {
                            Id = nextJob.Id,
                            NeededOn = nextJob.NeededOn,
                            Driver_id = Guid.Empty,
                            IsDriverApp = false,
                            CustomerName = nextJob.CustomerName,
                            CustomerAddress1 = nextJob.CustomerAddress1,
                            CustomerAddress2 = nextJob.CustomerAddress2,
                            City = nextJob.City,
                            State = nextJob.State,
                            Zip = nextJob.Zip,
                            StartTime = nextJob.StartTime,
                            EndTime = nextJob.EndTime,
                            Break = nextJob.Break.GetValueOrDefault(),
                            ShiftStart = nextJob.ShiftStart,
                            ShiftEnd = nextJob.ShiftEnd,
                            Status = nextJob.Status,
                            Position = nextJob.Position,
                            EmployeeNotes = nextJob.EmployeeNotes,
                            CanBeConfirmed = nextJob.CanBeConfirmed,
                            PunchedIn = nextJob.PunchedIn,
                            PunchedOut = nextJob.PunchedOut,
                            DriverPunchedIn = nextJob.DriverPunchedIn,
                            DriverPunchedOut = nextJob.DriverPunchedOut,
                            EmployeeAddress = nextJob.EmployeeAddress,
                            EmployeeName = nextJob.EmployeeName,
                            EmployeeCity = nextJob.EmployeeCity,
                            EmployeeZip = nextJob.EmployeeZip,
                            DriverPunchoutTime= nextJob.DriverPuncOutTime,
                            DriverPuncInTime= nextJob.DriverPuncInTime,
                            VehicleTo= nextJob.VehicleTo,
                            VehicleFrom= nextJob.VehicleFrom,
                            BreakEntry = nextJob.PunchedOut ? nextJob.Break.GetValueOrDefault() : 0.5,
                            IsApproved = nextJob.IsApprove == true ? false : true,
                 

                        };


                    }
                    else
                    {
                        NextJob = null;
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred: " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Loads today's job orders with the second flag set, unlike LoadNextJobAsync. The raw list
        /// is kept for ShowDetail, and NextJobList is built only when the first job names this
        /// employee as driver or return driver. Returns false on an error response, a null list or
        /// any exception.
        /// </summary>
        private async Task<bool> LoadDriverNextJobAsync()
        {
            try
            {
                Guid employeeID = identityService.Id;
                var response = await apiService.GetJobOrders(DateTime.Now.Date, DateTime.Now.Date.AddDays(1), 0, 50, true, true, false);

                if (!response.HasErrors && response.JobOrders != null)
                {
                    // The raw list is replaced on every successful call, even when this employee
                    // turns out not to be the driver.
                    nextJobOriginalDataList = response.JobOrders.ToList();
                    var nextJob = response.JobOrders.FirstOrDefault();

                    if (nextJob != null)
                    {
                        // Only the first job decides. If its Driver_id or RetuenDriverId equals
                        // the signed-in Id, every returned job is mapped, whoever drives the later
                        // ones; otherwise the lists are emptied.
                        if (nextJob.Driver_id == employeeID || nextJob.RetuenDriverId == employeeID)
                        {
                            // Switches the dashboard into driver mode. The mapping below parses
                            // each job's Idd and Driver_idd strings with new Guid, so a malformed
                            // value throws a FormatException, which the outer catch turns into a
                            // false result. An empty Driver_idd maps to Guid.Empty instead.
                            IsDriverApp = true;

                            // A job's own IsDriverApp is true only when its Driver_id is this
                            // employee, so a job where the employee is only the return driver gets
                            // false. The four display fields follow the leg that applies: a return
                            // job tests DriverReturnPunchedOut, any other job tests
                            // DriverPunchedOut. Example: a return job with DriverReturnPunchedOut
                            // false gets White, End Trip, Red and White; once true it gets
                            // LightGray, Trip Ended, LightGray and Green. Combined orders become
                            // nested view models built the same way.
                            var nextJobs = response.JobOrders.Select(job => new JobOrderViewModel
                            {
                                Id = new Guid(job.Idd),
                                Idd = job.Idd,
                                NeededOn = job.NeededOn,
                                Driver_id = !string.IsNullOrEmpty(job.Driver_idd) ? new Guid(job.Driver_idd) : Guid.Empty,
                                IsDriverApp = job.Driver_id != null && job.Driver_id != Guid.Empty && job.Driver_id == employeeID ? true : false,
                                CustomerName = job.CustomerName,
                                CustomerAddress1 = job.CustomerAddress1,
                                CustomerAddress2 = job.CustomerAddress2,
                                City = job.City,
                                State = job.State,
                                Zip = job.Zip,
                                StartTime = job.StartTime,
                                EndTime = job.EndTime,
                                Break = job.Break.GetValueOrDefault(),
                                ShiftStart = job.ShiftStart,
                                ShiftEnd = job.ShiftEnd,
                                Status = job.Status,
                                Position = job.Position,
                                EmployeeNotes = job.EmployeeNotes,
                                CanBeConfirmed = job.CanBeConfirmed,
                                PunchedIn = job.PunchedIn,
                                PunchedOut = job.PunchedOut,
                                DriverPunchedIn = job.DriverPunchedIn,
                                DriverPunchedOut = job.DriverPunchedOut,
                                EmployeeAddress = job.EmployeeAddress,
                                EmployeeName = job.EmployeeName,
                                EmployeeCity = job.EmployeeCity,
                                EmployeeZip = job.EmployeeZip,
                                DriverPunchoutTime = job.DriverPuncOutTime,
                                DriverPuncInTime = job.DriverPuncInTime,
                                BreakEntry = job.PunchedOut ? job.Break.GetValueOrDefault() : 0.5,
                                IsCombineOrder = job.CombineItemList.Count > 0 ? true : false,
                                CombineOrderCount = job.CombineItemList.Count,
                                IsReturn = job.IsReturn,

                                DriverReturnPunchedIn= job.DriverReturnPunchedIn,
                                DriverReturnPunchedOut= job.DriverReturnPunchedOut,
                                DriverReturnPuncInTime= job.DriverReturnPuncInTime,
                                DriverReturnPunchoutTime= job.DriverReturnPuncOutTime,

                                bgcolour= job.IsReturn ? (job.DriverReturnPunchedOut == false ? "White":"LightGray") : (job.DriverPunchedOut == false ? "White" :"LightGray"),
                                EndText= job.IsReturn ? (job.DriverReturnPunchedOut == false ? "End Trip" : "Trip Ended") : (job.DriverPunchedOut == false ? "End Trip" : "Trip Ended"),
                                EndbuttonColour= job.IsReturn ? (job.DriverReturnPunchedOut == false ? "Red" : "LightGray") : (job.DriverPunchedOut == false ? "Red" :"LightGray"),
                                EndTextColour= job.IsReturn ? (job.DriverReturnPunchedOut == false ? "White" : "Green") : (job.DriverPunchedOut == false ? "White" : "Green"),

                                IsAutoCombine= job.IsAutoCombine,
                                IsPickupAddress = job.IsPickupAddress,
                                PickupAddress = job.PickupAddress,
                                PickupAddressId = job.PickupAddressId,
                                RetuenDriverId = job.RetuenDriverId,
                                TripFrom = job.TripFrom,
                                TripTo = job.TripTo,
                                DriverNotesfrom = job.DriverNotesFrom,
                                DriverNotesTo = job.DriverNotesTo,
                                CombineOrderList = job.CombineItemList.Select(combinedJob => new JobOrderViewModel
                                {
                                    Id = new Guid(combinedJob.Idd),
                                    Idd = combinedJob.Idd,
                                    NeededOn = combinedJob.NeededOn,
                                    Driver_id = !string.IsNullOrEmpty(combinedJob.Driver_idd) ? new Guid(combinedJob.Driver_idd) : Guid.Empty,
                                    IsDriverApp = combinedJob.Driver_id != null && combinedJob.Driver_id != Guid.Empty && combinedJob.Driver_id == employeeID ? true : false,
                                    CustomerName = combinedJob.CustomerName,
                                    CustomerAddress1 = combinedJob.CustomerAddress1,
                                    CustomerAddress2 = combinedJob.CustomerAddress2,
                                    City = combinedJob.City,
                                    State = combinedJob.State,
                                    Zip = combinedJob.Zip,
                                    StartTime = combinedJob.StartTime,
                                    EndTime = combinedJob.EndTime,
                                    Break = combinedJob.Break.GetValueOrDefault(),
                                    ShiftStart = combinedJob.ShiftStart,
                                    ShiftEnd = combinedJob.ShiftEnd,
                                    Status = combinedJob.Status,
                                    Position = combinedJob.Position,
                                    EmployeeNotes = combinedJob.EmployeeNotes,
                                    CanBeConfirmed = combinedJob.CanBeConfirmed,
                                    PunchedIn = combinedJob.PunchedIn,
                                    PunchedOut = combinedJob.PunchedOut,
                                    DriverPunchedIn = combinedJob.DriverPunchedIn,
                                    DriverPunchedOut = combinedJob.DriverPunchedOut,
                                    EmployeeAddress = combinedJob.EmployeeAddress,
                                    EmployeeName = combinedJob.EmployeeName,
                                    EmployeeCity = combinedJob.EmployeeCity,
                                    EmployeeZip = combinedJob.EmployeeZip,
                                    DriverPunchoutTime = combinedJob.DriverPuncOutTime,
                                    DriverPuncInTime = combinedJob.DriverPuncInTime,
                                    TripFrom = combinedJob.TripFrom,
                                    TripTo = combinedJob.TripTo,
                                    DriverNotesfrom = combinedJob.DriverNotesFrom,
                                    DriverNotesTo = combinedJob.DriverNotesTo,
                                    bgcolour = combinedJob.IsReturn ? (combinedJob.DriverReturnPunchedOut == false ? "White" : "LightGray") : (combinedJob.DriverPunchedOut == false ? "White" : "LightGray"),
                                    EndText = combinedJob.IsReturn ? (combinedJob.DriverReturnPunchedOut == false ? "End Trip" : "Trip Ended") : (combinedJob.DriverPunchedOut == false ? "End Trip" : "Trip Ended"),
                                    EndbuttonColour = combinedJob.IsReturn ? (combinedJob.DriverReturnPunchedOut == false ? "Red" : "LightGray") : (combinedJob.DriverPunchedOut == false ? "Red" : "LightGray"),
                                    EndTextColour = combinedJob.IsReturn ? (combinedJob.DriverReturnPunchedOut == false ? "White" : "Green") : (combinedJob.DriverPunchedOut == false ? "White" : "Green"),
                                    BreakEntry = combinedJob.PunchedOut ? combinedJob.Break.GetValueOrDefault() : 0.5,


                                }).ToList(),

                            }).ToList();

                            // A new list is assigned and the change events are raised by hand,
                            // because NextJobList's setter raises none.
                            NextJobList = new List<JobOrderViewModel>(nextJobs);
                            OnPropertyChanged(nameof(NextJobList));
                            OnPropertyChanged(nameof(HasNextJobList));
                        }
                        else
                        {
                            // The first job belongs to another driver, so both lists are cleared.
                            // IsDriverApp keeps whatever value it already had.
                            NextJobList = new List<JobOrderViewModel>();
                            ReturnJobList = new List<JobOrderViewModel>();

                            OnPropertyChanged(nameof(NextJobList));
                            OnPropertyChanged(nameof(HasNextJobList));
                        }
                    }
                    else
                    {
                        // An empty response clears NextJobList but still counts as success.
                        NextJobList = new List<JobOrderViewModel>();
                        OnPropertyChanged(nameof(NextJobList));
                        OnPropertyChanged(nameof(HasNextJobList));
                    }
                    return true;
                }
                // An error response or a null JobOrders returns false without touching the lists
                // or the raw list.
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred: " + ex.Message);
            }
            return false;
        }
        /// <summary>
        /// Return-trip variant. It requests with the third flag set and maps jobs only when the
        /// first job's RetuenDriverId equals this employee. It has no try/catch, so exceptions from
        /// the API call or from Guid parsing reach the caller.
        /// </summary>
        private async Task<bool> LoadReturnDriverNextJobAsync()
        {
            Guid employeeID = identityService.Id;
            var response = await apiService.GetJobOrders(DateTime.Now.Date, DateTime.Now.Date.AddDays(1), 0, 50, true, true, true);
          
            if (!response.HasErrors && response.JobOrders != null)
            {
                if (response.JobOrders.FirstOrDefault() !=null && response.JobOrders.FirstOrDefault().RetuenDriverId == employeeID)
                {
                    IsDriverApp = true;

                    var nextJobs = response.JobOrders.Select(job => new JobOrderViewModel
                    {
                        Id = new Guid(job.Idd),
                        Idd = job.Idd,
                        NeededOn = job.NeededOn,
                        Driver_id = !string.IsNullOrEmpty(job.Driver_idd) ? new Guid(job.Driver_idd) : Guid.Empty,
                        IsDriverApp = job.Driver_id != null && job.Driver_id != Guid.Empty && job.Driver_id == employeeID ? true : false,
                        CustomerName = job.CustomerName,
                        CustomerAddress1 = job.CustomerAddress1,
                        CustomerAddress2 = job.CustomerAddress2,
                        City = job.City,
                        State = job.State,
                        Zip = job.Zip,
                        StartTime = job.StartTime,
                        EndTime = job.EndTime,
                        Break = job.Break.GetValueOrDefault(),
                        ShiftStart = job.ShiftStart,
                        ShiftEnd = job.ShiftEnd,
                        Status = job.Status,
                        Position = job.Position,
                        EmployeeNotes = job.EmployeeNotes,
                        CanBeConfirmed = job.CanBeConfirmed,
                        PunchedIn = job.PunchedIn,
                        PunchedOut = job.PunchedOut,
                        DriverPunchedIn = job.DriverPunchedIn,
                        DriverPunchedOut = job.DriverPunchedOut,
                        EmployeeAddress = job.EmployeeAddress,
                        EmployeeName = job.EmployeeName,
                        EmployeeCity = job.EmployeeCity,
                        EmployeeZip = job.EmployeeZip,
                        DriverPunchoutTime = job.DriverPuncOutTime,
                        DriverPuncInTime = job.DriverPuncInTime,
                        BreakEntry = job.PunchedOut ? job.Break.GetValueOrDefault() : 0.5,
                        IsCombineOrder = job.CombineItemList.Count > 0 ? true : false,
                        IsReturn = job.IsReturn,

                        DriverReturnPunchedIn = job.DriverReturnPunchedIn,
                        DriverReturnPunchedOut = job.DriverReturnPunchedOut,
                        DriverReturnPuncInTime = job.DriverReturnPuncInTime,
                        DriverReturnPunchoutTime = job.DriverReturnPuncOutTime,

                        bgcolour = job.IsReturn ? (job.DriverReturnPunchedOut == false ? "White" : "LightGray") : (job.DriverPunchedOut == false ? "White" : "LightGray"),
                        EndText = job.IsReturn ? (job.DriverReturnPunchedOut == false ? "End Trip" : "Trip Ended") : (job.DriverPunchedOut == false ? "End Trip" : "Trip Ended"),
                        EndbuttonColour = job.IsReturn ? (job.DriverReturnPunchedOut == false ? "Red" : "LightGray") : (job.DriverPunchedOut == false ? "Red" : "LightGray"),
                        EndTextColour = job.IsReturn ? (job.DriverReturnPunchedOut == false ? "White" : "Green") : (job.DriverPunchedOut == false ? "White" : "Green"),

                        IsAutoCombine = job.IsAutoCombine,
                        IsPickupAddress = job.IsPickupAddress,
                        PickupAddress = job.PickupAddress,
                        PickupAddressId = job.PickupAddressId,
                        RetuenDriverId = job.RetuenDriverId,
                        TripFrom = job.TripFrom,
                        TripTo = job.TripTo,
                        DriverNotesfrom = job.DriverNotesFrom,
                        DriverNotesTo = job.DriverNotesTo,
                        CombineOrderList = job.CombineItemList.Select(combinedJob => new JobOrderViewModel
                        {
                            Id = new Guid(combinedJob.Idd),
                            Idd = combinedJob.Idd,
                            NeededOn = combinedJob.NeededOn,
                            Driver_id = !string.IsNullOrEmpty(combinedJob.Driver_idd) ? new Guid(combinedJob.Driver_idd) : Guid.Empty,
                            IsDriverApp = combinedJob.Driver_id != null && combinedJob.Driver_id != Guid.Empty && combinedJob.Driver_id == employeeID ? true : false,
                            CustomerName = combinedJob.CustomerName,
                            CustomerAddress1 = combinedJob.CustomerAddress1,
                            CustomerAddress2 = combinedJob.CustomerAddress2,
                            City = combinedJob.City,
                            State = combinedJob.State,
                            Zip = combinedJob.Zip,
                            StartTime = combinedJob.StartTime,
                            EndTime = combinedJob.EndTime,
                            Break = combinedJob.Break.GetValueOrDefault(),
                            ShiftStart = combinedJob.ShiftStart,
                            ShiftEnd = combinedJob.ShiftEnd,
                            Status = combinedJob.Status,
                            Position = combinedJob.Position,
                            EmployeeNotes = combinedJob.EmployeeNotes,
                            CanBeConfirmed = combinedJob.CanBeConfirmed,
                            PunchedIn = combinedJob.PunchedIn,
                            PunchedOut = combinedJob.PunchedOut,
                            DriverPunchedIn = combinedJob.DriverPunchedIn,
                            DriverPunchedOut = combinedJob.DriverPunchedOut,
                            EmployeeAddress = combinedJob.EmployeeAddress,
                            EmployeeName = combinedJob.EmployeeName,
                            EmployeeCity = combinedJob.EmployeeCity,
                            EmployeeZip = combinedJob.EmployeeZip,
                            DriverPunchoutTime = combinedJob.DriverPuncOutTime,
                            DriverPuncInTime = combinedJob.DriverPuncInTime,
                            BreakEntry = combinedJob.PunchedOut ? combinedJob.Break.GetValueOrDefault() : 0.5,
                        }).ToList(),


                    }).ToList();

                    ReturnJobList = new List<JobOrderViewModel>(nextJobs);
                    // The mapped return jobs are stored in ReturnJobList and also appended to the
                    // current NextJobList, so the same view-model instances appear in both lists.
                    NextJobList.AddRange(ReturnJobList);

                    OnPropertyChanged(nameof(NextJobList));
                    OnPropertyChanged(nameof(ReturnJobList));
                    OnPropertyChanged(nameof(HasReturnJobList));
                }
                else
                {
                    ReturnJobList = new List<JobOrderViewModel>();
                    OnPropertyChanged(nameof(ReturnJobList));
                    OnPropertyChanged(nameof(HasReturnJobList));
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true only when location permission ends up Granted. A Disabled status returns
        /// false at once, without prompting. Any other non-granted status shows a rationale alert
        /// when the plugin says one is due, then requests permission and adopts the returned status
        /// if the results contain Location. Any exception while checking or requesting counts as
        /// not granted.
        /// </summary>
        private async Task<bool> CheckPermissionsAsync()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                if (status == PermissionStatus.Disabled) return false;

                try
                {
                    if (status != PermissionStatus.Granted)
                    {
                        if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                        {
                            await app.MainPage.DisplayAlert("Location Required", "Location is required to verify that you are at the job site.", TextResources.OK);
                        }

                        var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                        if (results.TryGetValue(Permission.Location, out PermissionStatus newStatus))
                        {
                            status = newStatus;
                        }
                    }
                }
                catch (Exception)
                {

                    return false;
                }

                return status == PermissionStatus.Granted;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks that the device is within half a mile of at least one job address. It shows an
        /// alert and returns false on every failure. The order is: permission, current position,
        /// then each address in turn, stopping at the first one in range.
        /// </summary>
        private async Task<bool> ValidateLocationAsync(JobOrder jobOrder)
        {
            if (!await CheckPermissionsAsync())
            {
                await App.Current.MainPage.DisplayAlert(
                    "Location Required",
                    "This feature requires access to your location.",
                    TextResources.OK);
                return false;
            }

            Plugin.Geolocator.Abstractions.Position currentPosition;
            try
            {
                // Waits at most 30,000 ms, that is 30 seconds, for a position. A
                // GeolocationException and an OperationCanceledException lead to the same alert.
                currentPosition = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromMilliseconds(30000));
            }
            catch (GeolocationException e)
            {
                await App.Current.MainPage.DisplayAlert(
                    "Location Unavailable",
                    "Unable to determine your current location. Please try again later.",
                    TextResources.OK);
                return false;
            }
            catch (OperationCanceledException e)
            {
                await App.Current.MainPage.DisplayAlert(
                   "Location Unavailable",
                   "Unable to determine your current location. Please try again later.",
                   TextResources.OK);
                return false;
            }

            // Geocoder from Xamarin.Forms.Maps, used only for addresses without stored
            // coordinates.
            var geoCoder = new Xamarin.Forms.Maps.Geocoder();

            bool checkedAtLeastOneSite = false;
            // Descending order on HasLatLong puts addresses with stored coordinates first. So no
            // geocoding happens when a stored address is already in range.
            foreach (var address in jobOrder.Addresses.OrderByDescending(x => x.HasLatLong))
            {
                // default(Position), with latitude and longitude both 0, serves as the not-found
                // marker for the rest of this iteration.
                Xamarin.Forms.Maps.Position customerPosition = default(Xamarin.Forms.Maps.Position);
                if (address.HasLatLong)
                {
                    customerPosition = new Xamarin.Forms.Maps.Position(address.Latitude.Value, address.Longitude.Value);
                }
                else
                {
                    string addressStr = $"{address.Address1} {address.Address2} {address.CityStateZip}";
                    try
                    {
                        // The first lookup uses the whole address string. If it yields nothing,
                        // everything up to and including the first space is dropped and the lookup
                        // is retried once. Geocoding exceptions are caught, so that address stays
                        // not found and the loop moves on.
                        customerPosition = (await geoCoder.GetPositionsForAddressAsync(addressStr)).FirstOrDefault();
                        if (customerPosition == default(Xamarin.Forms.Maps.Position))
                        {
                            addressStr = addressStr.Substring(addressStr.IndexOf(' ') + 1).Trim();
                            customerPosition = (await geoCoder.GetPositionsForAddressAsync(addressStr)).FirstOrDefault();
                        }
                    }
                    catch (Exception e)
                    {
                        // do nothing
                    }
                }
                // Only a resolved position counts as checked. Addresses that fail to resolve are
                // skipped without an alert.
                if (customerPosition != default(Xamarin.Forms.Maps.Position))
                {
                    checkedAtLeastOneSite = true;
                    // The result must be 0.5 miles or less. The
                    // arguments are passed longitude first, then latitude, for both points.
                    var withinHalfMile = LocationUtils.MilesBetweenLocations(
                        customerPosition.Longitude,
                        customerPosition.Latitude,
                        currentPosition.Longitude,
                        currentPosition.Latitude
                     ) <= 0.5;
                    // Example: 0.3 miles returns true immediately; 0.8 miles moves on to the next
                    // address.
                    if (withinHalfMile)
                    {
                        return true;
                    }
                }
            }
            if (!checkedAtLeastOneSite)
            {
                // couldn't get coordinates for any address
                await App.Current.MainPage.DisplayAlert(
                    "Job Location Unavailable",
                    "This feature is not available for this job site.",
                    TextResources.OK);
                return false;
            }
            // Reached only when at least one address resolved and every resolved one was more than
            // half a mile away.
            await App.Current.MainPage.DisplayAlert(
                  "Not At Job Site",
                  "It doesn't appear that you are at the job site. Please try again once you are there.",
                  TextResources.OK);
            return false;
        }

        /// <summary>
        /// Sends the approval with the given email address, then reloads only the next job so
        /// NextJob reflects the new state. The approval call's result is not inspected.
        /// </summary>
        public async Task ApproveNextJob(Guid Id, string emailAddress)
        {
            IsBusy = true;
            await apiService.ApproveJobOrder(Id, emailAddress);
            await LoadNextJobAsync();
            IsBusy = false;
        }
        /// <summary>
        /// Toggles the outbound driver trip for the list entry with this Id. An entry already
        /// driver-punched-in is punched out; otherwise it is punched in. The entry is looked up
        /// with IsReturn false, so return-leg entries are handled by StartEndReturnTrip.
        /// </summary>
        public async Task StartEndTrip(Guid Id)
        {
            IsBusy = true;

            if (NextJobList.Where(x => x.Id == Id && x.IsReturn == false).FirstOrDefault().DriverPunchedIn == true)
            {
                await connectivityService.ExecuteIfConnected(async () =>
                {
                    var result = await apiService.DriverPunchOut(Id, 0);
                    if (result.HasErrors)
                    {
                        if (result.Error != null && result.Error.Code == "CONFLICT")
                        {
                            await App.Current.MainPage.DisplayAlert(
                            "Cannot Punch Out", result.Error.Message, TextResources.OK);
                        }
                        else if (result.ModelErrors != null && result.ModelErrors.Count > 0)
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("Please fix the following issues and try again:");
                            foreach (var modelError in result.ModelErrors.Values)
                            {
                                sb.AppendLine(modelError.Message);
                            }

                            await App.Current.MainPage.DisplayAlert(
                            "Cannot Punch Out", sb.ToString(), TextResources.OK);
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert(
                                TextResources.Alert_Title_Error,
                                "Failed to punch out. Please try again later.",
                                TextResources.OK);
                        }

                    }
                    else
                    {

                        // The local entry is updated first. LoadDriverNextJobAsync then replaces
                        // NextJobList with fresh server data, so this local edit lasts only until
                        // the reload completes.
                        NextJobList.Where(x => x.Id == Id).FirstOrDefault().DriverPunchedOut = true;
                        NextJobList.Where(x => x.Id == Id).FirstOrDefault().DriverPunchoutTime = result.DateTime;
                        await LoadDriverNextJobAsync();


                    }
                });
            }
            else
            {
                await connectivityService.ExecuteIfConnected(async () =>
                {
                   
                    var result = await apiService.DriverPunchIn(Id);
                    // As in PunchInCommand, only result.Error is checked here, and a CONFLICT code
                    // shows the server's message.
                    if (result.Error != null)
                    {
                        if (result.Error.Code == "CONFLICT")
                        {
                            await App.Current.MainPage.DisplayAlert(
                            "Cannot Punch In", result.Error.Message, TextResources.OK);
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert(
                               TextResources.Alert_Title_Error,
                               "Failed to punch in. Please try again later.",
                               TextResources.OK);
                        }
                    }
                    else
                    {
                        NextJobList.Where(x => x.Id == Id).FirstOrDefault().DriverPunchedIn = true;
                        NextJobList.Where(x => x.Id == Id).FirstOrDefault().DriverPuncInTime = result.DateTime;


                        await LoadDriverNextJobAsync();


                    }

                });
            }
            IsBusy = false;
        }
        /// <summary>
        /// Return-leg counterpart of StartEndTrip. It matches entries with IsReturn true, chooses
        /// the action by DriverReturnPunchedIn, and passes true as the extra argument to
        /// DriverPunchOut and DriverPunchIn. Exceptions inside and outside the connectivity call
        /// are shown to the user as alerts, and the finally block clears IsBusy on every path.
        /// </summary>
        public async Task StartEndReturnTrip(Guid Id)
        {
            IsBusy = true;
            try
            {
                if (NextJobList.Where(x => x.Id == Id && x.IsReturn == true).FirstOrDefault().DriverReturnPunchedIn == true)
                {
                    await connectivityService.ExecuteIfConnected(async () =>
                    {

                        try
                        {
                            // Each error branch returns right after its alert, so nothing is
                            // updated locally and no reload happens.
                            var result = await apiService.DriverPunchOut(Id, 0,true);
                            if (result.HasErrors)
                            {
                                if (result.Error != null && result.Error.Code == "CONFLICT")
                                {
                                    await App.Current.MainPage.DisplayAlert(
                                    "Cannot Punch Out", result.Error.Message, TextResources.OK);
                                    return;
                                }
                                else if (result.ModelErrors != null && result.ModelErrors.Count > 0)
                                {
                                    StringBuilder sb = new StringBuilder();
                                    sb.AppendLine("Please fix the following issues and try again:");
                                    foreach (var modelError in result.ModelErrors.Values)
                                    {
                                        sb.AppendLine(modelError.Message);
                                    }

                                    await App.Current.MainPage.DisplayAlert(
                                    "Cannot Punch Out", sb.ToString(), TextResources.OK);
                                    return;
                                }
                                else
                                {
                                    await App.Current.MainPage.DisplayAlert(
                                        TextResources.Alert_Title_Error,
                                        "Failed to punch out. Please try again later.",
                                        TextResources.OK);
                                    return;
                                }

                            }
                            else
                            {

                                // The local return-leg flags are set, then the full driver list is
                                // reloaded from the server.
                                NextJobList.Where(x => x.Id == Id && x.IsReturn == true).FirstOrDefault().DriverReturnPunchedOut = true;
                                NextJobList.Where(x => x.Id == Id && x.IsReturn == true).FirstOrDefault().DriverReturnPunchoutTime = result.DateTime;
                                


                                await LoadDriverNextJobAsync();


                            }
                        }
                        catch (Exception ex)
                        {
                            await App.Current.MainPage.DisplayAlert(
                              "Error",
                              "An error occurred: " + ex.Message, 
                              TextResources.OK);


                        }
                    });
                }
                else
                {
                    await connectivityService.ExecuteIfConnected(async () =>
                    {

                        try
                        {
                            var result = await apiService.DriverPunchIn(Id,true);
                            if (result.Error != null)
                            {
                                if (result.Error.Code == "CONFLICT")
                                {
                                    await App.Current.MainPage.DisplayAlert(
                                    "Cannot Punch In", result.Error.Message, TextResources.OK);
                                    return;
                                }
                                else
                                {
                                    await App.Current.MainPage.DisplayAlert(
                                       TextResources.Alert_Title_Error,
                                       "Failed to punch in. Please try again later.",
                                       TextResources.OK);
                                    return;
                                }
                            }
                            else
                            {
                                NextJobList.Where(x => x.Id == Id && x.IsReturn == true).FirstOrDefault().DriverReturnPunchedIn = true;
                                NextJobList.Where(x => x.Id == Id && x.IsReturn == true).FirstOrDefault().DriverReturnPuncInTime = result.DateTime;
                               
                                await LoadDriverNextJobAsync();


                            }
                        }
                        catch (Exception ex)
                        {

                            await App.Current.MainPage.DisplayAlert(
                      "Error",
                      "An error occurred: " + ex.Message, 
                      TextResources.OK);


                        }
                    });
                }
            }
            catch (Exception ex)
            {

                await App.Current.MainPage.DisplayAlert(
                      "Error",
                      "An error occurred: " + ex.Message, 
                      TextResources.OK);
            }
            finally
            {
                IsBusy = false;
            }
        
    }

        /// <summary>
        /// Opens details for a driver-list entry by finding the raw JobOrder with the same Id and
        /// return flag, and passes true as the page's third argument. It does nothing until a
        /// driver load has stored at least one raw job.
        /// </summary>
        public async Task ShowDetail(Guid Id,bool returntrip = false)
        {

            if (nextJobOriginalDataList != null && nextJobOriginalDataList.Count > 0)
            {
                // Id and IsReturn must both match, so passing a returntrip value that does not
                // match the entry finds no record.
                var jobOrder = nextJobOriginalDataList.Where(x => x.Id == Id && x.IsReturn == returntrip).FirstOrDefault();
                var isLocationPermissionGranted = await JobOrderDetailsPage.CheckPermissionsAsync();
                var page = new JobOrderDetailsPage(jobOrder, isLocationPermissionGranted, true);
                await app.RootPage.Detail.Navigation.PushAsync(page);
            }
        }

        /// <summary>
        /// Stores a refreshed device token through DeviceToken, so its change event fires.
        /// </summary>
        public void Current_OnTokenRefresh(string deviceTokenn)
        {
            DeviceToken = deviceTokenn;
        }
    }
}
