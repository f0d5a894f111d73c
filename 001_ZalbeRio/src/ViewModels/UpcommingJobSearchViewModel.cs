/*
 * Loads the signed-in user's job orders for the coming days and exposes them as a bindable list of
 * JobOrderViewModel rows for a Xamarin.Forms page. TodaysJobsRefreshCommand, or a direct call to
 * LoadDataAsync, resets the lists, fetches orders through the API service, keeps the raw JobOrder
 * list and projects it into display rows with status colours and button text. ShowDetail later
 * reads that kept raw list to open the details page for one order, so it can only open a page
 * after a load that returned orders. Property-change notifications for the lists are raised by
 * hand after each replacement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalbeRio.Abstractions;
using ZalbeRio.Models;
using ZalbeRio.Pages;
using ZalbeRio.Services;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    public class UpcommingJobSearchViewModel : BaseViewModel
    {
        public Command TodaysJobsRefreshCommand { get; private set; }

        /// <summary>
        /// Computed from NextJobList, so it raises no notification of its own; each place below
        /// that replaces NextJobList and notifies also raises HasNextJobList.
        /// </summary>
        public bool HasNextJobList => NextJobList.Count() > 0;
        public List<JobOrderViewModel> NextJobList { get; private set; } = new List<JobOrderViewModel>();
        public List<JobOrderViewModel> ReturnJobList { get; private set; } = new List<JobOrderViewModel>();
        private readonly App app;
        private readonly IApiService apiService;
        private readonly IIdentityService identityService;
        private readonly IConnectivityService connectivityService;
        /// <summary>
        /// Raw API results from the last successful load, kept so ShowDetail can hand the original
        /// JobOrder, rather than the projected row, to the details page; null until a load
        /// succeeds.
        /// </summary>
        private List<JobOrder> nextJobOriginalDataList;
        private bool isDriverApp = false;

        public UpcommingJobSearchViewModel()
        {
            // Services are read from the running App instance, so this view model must be created
            // after App.Current and its Services exist.
            app = App.Current;
            apiService = app.Services.ApiService;
            identityService = app.Services.IdentityService;
            connectivityService = app.Services.ConnectivityService;
            TodaysJobsRefreshCommand = new Command(async () => await LoadDataAsync());
        }
        /// <summary>
        /// Set to true by LoadDriverNextJobAsync when the first returned order belongs to the
        /// current identity; nothing in this class sets it back to false.
        /// </summary>
        public bool IsDriverApp
        {
            get
            {              
                return isDriverApp;                
            }
            set
            {
                isDriverApp = value;
                OnPropertyChanged(nameof(IsDriverApp));
            }
        }

        public async Task LoadDataAsync()
        {
            IsBusy = true;
             
            // The lists are replaced here without notifications; the bound page sees new contents
            // only when LoadDriverNextJobAsync raises PropertyChanged, which it skips when the API
            // reports errors or returns no order collection.
            NextJobList = new List<JobOrderViewModel>();
            ReturnJobList = new List<JobOrderViewModel>();
            
            await LoadDriverNextJobAsync();
            IsBusy = false;           
        }
        async Task<bool> LoadDriverNextJobAsync()
        {
            var employeeId = identityService.Id;
            // Requests orders from tomorrow's date through the date twelve days from today, both
            // taken from local midnight; for example, run on day 3 of a month, the range is day 4
            // to day 15. The remaining arguments are passed as fixed values.
            var jobOrderResponse = await apiService.GetJobOrders(DateTime.Now.Date.AddDays(1), DateTime.Now.Date.AddDays(12), 0, 100, true, true, false, null);
            // Returns false without raising notifications when the response has errors or no order
            // collection, and true for any other response, even an empty one.
            if(!jobOrderResponse.HasErrors && jobOrderResponse.JobOrders != null)
            {
                // Stored before the ownership check, so ShowDetail can still find orders even when
                // the shown list is cleared because the first order is not this user's.
                nextJobOriginalDataList = jobOrderResponse.JobOrders.ToList();
                if(jobOrderResponse.JobOrders.FirstOrDefault() != null)
                {
                    // Ownership is decided from the first order only: if the current identity is
                    // its driver or its return driver, every returned order is shown; otherwise
                    // nothing is.
                    if (employeeId == jobOrderResponse.JobOrders.FirstOrDefault().Driver_id || employeeId == jobOrderResponse.JobOrders.FirstOrDefault()?.RetuenDriverId)
                    {
                        IsDriverApp = true;
                        // Per row, IsDriverApp is true only when the order's Driver_id is
                        // non-empty and equals the current identity, and BreakEntry is the stored
                        // break (0 when missing) once punched out, else 0.5. The end state comes
                        // from DriverReturnPunchedOut for return trips, otherwise from
                        // DriverPunchedOut: ended gives a LightGray background and button with
                        // green "Trip Ended"; not ended gives a White background, a Red button and
                        // white "End Trip". Combined orders are projected the same way, one level
                        // deep, without their own combine, return or pickup fields.
                        var nextJobs = jobOrderResponse.JobOrders.Select(job => new JobOrderViewModel()
                        {
                            Id = new Guid(job.Idd),
                            Idd = job.Idd,
                            NeededOn = job.NeededOn,
                            Driver_id = !string.IsNullOrEmpty(job.Driver_idd) ? new Guid(job.Driver_idd) : Guid.Empty,
                            IsDriverApp = job.Driver_id != null && job.Driver_id != Guid.Empty ? (job.Driver_id == employeeId ? true : false) : false,
                            CustomerName = job.CustomerName,
                            CustomerAddress1 = job.CustomerAddress1,
                            CustomerAddress2 = job.CustomerAddress2,
                            City = job.City,
                            State = job.State,
                            Zip = job.Zip,
                            StartTime = job.StartTime,
                            EndTime = job.EndTime,
                            Break = job.Break ?? 0,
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
                            BreakEntry = (job.PunchedOut) ? job.Break ?? 0 : 0.5,
                            IsCombineOrder = job.CombineItemList.Count > 0,
                            CombineOrderCount = job.CombineItemList.Count,
                            IsReturn = job.IsReturn,
                            DriverReturnPunchedIn = job.DriverReturnPunchedIn,
                            DriverReturnPunchedOut = job.DriverReturnPunchedOut,
                            DriverReturnPuncInTime = job.DriverReturnPuncInTime,
                            DriverReturnPunchoutTime = job.DriverReturnPuncOutTime,
                            bgcolour = job.IsReturn ? (job.DriverReturnPunchedOut ? "LightGray" : "White") : (job.DriverPunchedOut ? "LightGray" : "White"),
                            EndText = job.IsReturn ? (job.DriverReturnPunchedOut ? "Trip Ended" : "End Trip") : (job.DriverPunchedOut ? "Trip Ended" : "End Trip"),
                            EndbuttonColour = job.IsReturn ? (job.DriverReturnPunchedOut ? "LightGray" : "Red") : (job.DriverPunchedOut ? "LightGray" : "Red"),
                            EndTextColour = job.IsReturn ? (job.DriverReturnPunchedOut ? "Green" : "White") : (job.DriverPunchedOut ? "Green" : "White"),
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
                                IsDriverApp = combinedJob.Driver_id != null && combinedJob.Driver_id != Guid.Empty ? (combinedJob.Driver_id == employeeId ? true : false) : false,
                                CustomerName = combinedJob.CustomerName,
                                CustomerAddress1 = combinedJob.CustomerAddress1,
                                CustomerAddress2 = combinedJob.CustomerAddress2,
                                City = combinedJob.City,
                                State = combinedJob.State,
                                Zip = combinedJob.Zip,
                                StartTime = combinedJob.StartTime,
                                EndTime = combinedJob.EndTime,
                                Break = combinedJob.Break ?? 0,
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
                                TripFrom= combinedJob.TripFrom,
                                TripTo= combinedJob.TripTo,
                                DriverNotesfrom= combinedJob.DriverNotesFrom,
                                DriverNotesTo=combinedJob.DriverNotesTo,
                        bgcolour = combinedJob.IsReturn ? (combinedJob.DriverReturnPunchedOut ? "LightGray" : "White") : (combinedJob.DriverPunchedOut ? "LightGray" : "White"),
                                EndText = combinedJob.IsReturn ? (combinedJob.DriverReturnPunchedOut ? "Trip Ended" : "End Trip") : (combinedJob.DriverPunchedOut ? "Trip Ended" : "End Trip"),
                                EndbuttonColour = combinedJob.IsReturn ? (combinedJob.DriverReturnPunchedOut ? "LightGray" : "Red") : (combinedJob.DriverPunchedOut ? "LightGray" : "Red"),
                                EndTextColour = combinedJob.IsReturn ? (combinedJob.DriverReturnPunchedOut ? "Green" : "White") : (combinedJob.DriverPunchedOut ? "Green" : "White"),
                                BreakEntry = (combinedJob.PunchedOut) ? combinedJob.Break ?? 0 : 0.5,
                            }).ToList()
                        });
                        // Building the list runs the lazy projection, so a FormatException from
                        // new Guid on an Idd that is not a valid GUID surfaces here; each order is
                        // also expected to carry a non-null CombineItemList.
                        NextJobList = new List<JobOrderViewModel>(nextJobs);
                        OnPropertyChanged(nameof(NextJobList));
                        OnPropertyChanged(nameof(HasNextJobList));
                    }
                    else
                    {
                        // The first order belongs to another driver, so both lists are emptied and
                        // the page is notified.
                        NextJobList = new List<JobOrderViewModel>();
                        ReturnJobList = new List<JobOrderViewModel>();
                        OnPropertyChanged(nameof(NextJobList));
                        OnPropertyChanged(nameof(HasNextJobList));
                    }
                }
                else
                {
                    // An empty order collection clears the shown list the same way.
                    NextJobList = new List<JobOrderViewModel>();
                    OnPropertyChanged(nameof(NextJobList));
                    OnPropertyChanged(nameof(HasNextJobList));
                }

                return true;
            }   
            return false;
        }     
        /// <summary>
        /// Opens the details page for one stored order; matching on IsReturn as well as Id lets
        /// entries that share an Id be told apart by returntrip. Does nothing until a load has
        /// stored a non-empty raw list.
        /// </summary>
        public async Task ShowDetail(Guid Id, bool returntrip = false)
        {
            if (nextJobOriginalDataList != null && nextJobOriginalDataList.Count > 0)
            {
                // When nothing matches, FirstOrDefault yields null and that value is passed on to
                // the page as is.
                var jobOrder = nextJobOriginalDataList.Where((JobOrder x) => x.Id == Id && x.IsReturn == returntrip).FirstOrDefault();
                // The location permission check is awaited before the page is built, and its
                // result goes into the page constructor.
                bool hasLocationPermission = await JobOrderDetailsPage.CheckPermissionsAsync();

                JobOrderDetailsPage page = new JobOrderDetailsPage(jobOrder, hasLocationPermission,true);
        
                // Pushes onto the navigation stack of the root page's Detail rather than onto
                // MainPage.
                await app.RootPage.Detail.Navigation.PushAsync(page);            
            }
        }
    }
}
