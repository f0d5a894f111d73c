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
    /// <summary>
    /// Lists the signed-in driver's trips from tomorrow through twelve days ahead, and opens the
    /// stored server record for a tapped trip.
    /// </summary>
    public class UpcommingJobSearchViewModel : BaseViewModel
    {
        public Command TodaysJobsRefreshCommand { get; private set; }

        /// <summary>
        /// Bindings that read this must be told after NextJobList is replaced, because the list is
        /// swapped rather than changed in place and raises no event of its own.
        /// </summary>
        public bool HasNextJobList => NextJobList.Count() > 0;
        public List<JobOrderViewModel> NextJobList { get; private set; } = new List<JobOrderViewModel>();
        public List<JobOrderViewModel> ReturnJobList { get; private set; } = new List<JobOrderViewModel>();
        private readonly App app;
        private readonly IApiService apiService;
        private readonly IIdentityService identityService;
        private readonly IConnectivityService connectivityService;
        /// <summary>
        /// Raw server records kept for ShowDetail, so the details page gets the full JobOrder
        /// rather than the projected view model.
        /// </summary>
        private List<JobOrder> nextJobOriginalDataList;
        private bool isDriverApp = false;

        public UpcommingJobSearchViewModel()
        {
            app = App.Current;
            apiService = app.Services.ApiService;
            identityService = app.Services.IdentityService;
            connectivityService = app.Services.ConnectivityService;
            TodaysJobsRefreshCommand = new Command(async () => await LoadDataAsync());
        }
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

        /// <summary>
        /// Both lists are cleared before loading. If the request fails, they stay empty and no
        /// change is raised for them.
        /// </summary>
        public async Task LoadDataAsync()
        {
            IsBusy = true;
             
            // These are swapped without raising change events. The view only learns of them later,
            // when LoadDriverNextJobAsync raises the events.
            NextJobList = new List<JobOrderViewModel>();
            ReturnJobList = new List<JobOrderViewModel>();
            
            // The result is ignored, so IsBusy is cleared whether or not the request succeeded.
            await LoadDriverNextJobAsync();
            IsBusy = false;           
        }
        /// <summary>
        /// Returns false only when the request reports errors or gives no list. An empty list, or
        /// trips for another driver, still return true with an empty NextJobList.
        /// </summary>
        async Task<bool> LoadDriverNextJobAsync()
        {
            var employeeId = identityService.Id;
            // The range runs from midnight tomorrow to midnight twelve days ahead, both in local
            // time, and returns at most 100 records. For example, run on the 3rd, it asks for the
            // 4th through the 15th.
            var jobOrderResponse = await apiService.GetJobOrders(DateTime.Now.Date.AddDays(1), DateTime.Now.Date.AddDays(12), 0, 100, true, true, false, null);
            if(!jobOrderResponse.HasErrors && jobOrderResponse.JobOrders != null)
            {
                // This is stored before the driver check, so ShowDetail can still open records
                // that the list does not show.
                nextJobOriginalDataList = jobOrderResponse.JobOrders.ToList();
                if(jobOrderResponse.JobOrders.FirstOrDefault() != null)
                {
                    // Only the first record is checked. If the signed-in user drives or returns
                    // it, every record is shown, and otherwise none are. The driver flag on each
                    // row compares only Driver_id, so a return-only driver gets false there.
                    if (employeeId == jobOrderResponse.JobOrders.FirstOrDefault().Driver_id || employeeId == jobOrderResponse.JobOrders.FirstOrDefault()?.RetuenDriverId)
                    {
                        IsDriverApp = true;
                        // The ended look follows the return punch-out for return trips and the
                        // outbound punch-out otherwise. BreakEntry falls back to 0.5 until the
                        // worker has punched out. Each Guid is parsed from its string form and
                        // throws on bad text, and CombineItemList must not be null.
                        var nextJobTwo = jobOrderResponse.JobOrders.Select(nextJobs => new JobOrderViewModel()
                        {
                            Id = new Guid(nextJobs.Idd),
                            Idd = nextJobs.Idd,
                            NeededOn = nextJobs.NeededOn,
                            Driver_id = !string.IsNullOrEmpty(nextJobs.Driver_idd) ? new Guid(nextJobs.Driver_idd) : Guid.Empty,
                            IsDriverApp = nextJobs.Driver_id != null && nextJobs.Driver_id != Guid.Empty ? (nextJobs.Driver_id == employeeId ? true : false) : false,
                            CustomerName = nextJobs.CustomerName,
                            CustomerAddress1 = nextJobs.CustomerAddress1,
                            CustomerAddress2 = nextJobs.CustomerAddress2,
                            City = nextJobs.City,
                            State = nextJobs.State,
                            Zip = nextJobs.Zip,
                            StartTime = nextJobs.StartTime,
                            EndTime = nextJobs.EndTime,
                            Break = nextJobs.Break ?? 0,
                            ShiftStart = nextJobs.ShiftStart,
                            ShiftEnd = nextJobs.ShiftEnd,
                            Status = nextJobs.Status,
                            Position = nextJobs.Position,
                            EmployeeNotes = nextJobs.EmployeeNotes,
                            CanBeConfirmed = nextJobs.CanBeConfirmed,
                            PunchedIn = nextJobs.PunchedIn,
                            PunchedOut = nextJobs.PunchedOut,
                            DriverPunchedIn = nextJobs.DriverPunchedIn,
                            DriverPunchedOut = nextJobs.DriverPunchedOut,
                            EmployeeAddress = nextJobs.EmployeeAddress,
                            EmployeeName = nextJobs.EmployeeName,
                            EmployeeCity = nextJobs.EmployeeCity,
                            EmployeeZip = nextJobs.EmployeeZip,
                            DriverPunchoutTime = nextJobs.DriverPuncOutTime,
                            DriverPuncInTime = nextJobs.DriverPuncInTime,
                            BreakEntry = (nextJobs.PunchedOut) ? nextJobs.Break ?? 0 : 0.5,
                            IsCombineOrder = nextJobs.CombineItemList.Count > 0,
                            CombineOrderCount = nextJobs.CombineItemList.Count,
                            IsReturn = nextJobs.IsReturn,
                            DriverReturnPunchedIn = nextJobs.DriverReturnPunchedIn,
                            DriverReturnPunchedOut = nextJobs.DriverReturnPunchedOut,
                            DriverReturnPuncInTime = nextJobs.DriverReturnPuncInTime,
                            DriverReturnPunchoutTime = nextJobs.DriverReturnPuncOutTime,
                            bgcolour = nextJobs.IsReturn ? (nextJobs.DriverReturnPunchedOut ? "LightGray" : "White") : (nextJobs.DriverPunchedOut ? "LightGray" : "White"),
                            EndText = nextJobs.IsReturn ? (nextJobs.DriverReturnPunchedOut ? "Trip Ended" : "End Trip") : (nextJobs.DriverPunchedOut ? "Trip Ended" : "End Trip"),
                            EndbuttonColour = nextJobs.IsReturn ? (nextJobs.DriverReturnPunchedOut ? "LightGray" : "Red") : (nextJobs.DriverPunchedOut ? "LightGray" : "Red"),
                            EndTextColour = nextJobs.IsReturn ? (nextJobs.DriverReturnPunchedOut ? "Green" : "White") : (nextJobs.DriverPunchedOut ? "Green" : "White"),
                            IsAutoCombine = nextJobs.IsAutoCombine,
                            IsPickupAddress = nextJobs.IsPickupAddress,
                            PickupAddress = nextJobs.PickupAddress,
                            PickupAddressId = nextJobs.PickupAddressId,
                            RetuenDriverId = nextJobs.RetuenDriverId,
                            TripFrom = nextJobs.TripFrom,
                            TripTo = nextJobs.TripTo,
                            DriverNotesfrom = nextJobs.DriverNotesFrom,
                            DriverNotesTo = nextJobs.DriverNotesTo,
                            CombineOrderList = nextJobs.CombineItemList.Select(nextJobss => new JobOrderViewModel
                            {
                                Id = new Guid(nextJobss.Idd),
                                Idd = nextJobss.Idd,
                                NeededOn = nextJobss.NeededOn,
                                Driver_id = !string.IsNullOrEmpty(nextJobss.Driver_idd) ? new Guid(nextJobss.Driver_idd) : Guid.Empty,
                                IsDriverApp = nextJobss.Driver_id != null && nextJobss.Driver_id != Guid.Empty ? (nextJobss.Driver_id == employeeId ? true : false) : false,
                                CustomerName = nextJobss.CustomerName,
                                CustomerAddress1 = nextJobss.CustomerAddress1,
                                CustomerAddress2 = nextJobss.CustomerAddress2,
                                City = nextJobss.City,
                                State = nextJobss.State,
                                Zip = nextJobss.Zip,
                                StartTime = nextJobss.StartTime,
                                EndTime = nextJobss.EndTime,
                                Break = nextJobss.Break ?? 0,
                                ShiftStart = nextJobss.ShiftStart,
                                ShiftEnd = nextJobss.ShiftEnd,
                                Status = nextJobss.Status,
                                Position = nextJobss.Position,
                                EmployeeNotes = nextJobss.EmployeeNotes,
                                CanBeConfirmed = nextJobss.CanBeConfirmed,
                                PunchedIn = nextJobss.PunchedIn,
                                PunchedOut = nextJobss.PunchedOut,
                                DriverPunchedIn = nextJobss.DriverPunchedIn,
                                DriverPunchedOut = nextJobss.DriverPunchedOut,
                                EmployeeAddress = nextJobss.EmployeeAddress,
                                EmployeeName = nextJobss.EmployeeName,
                                EmployeeCity = nextJobss.EmployeeCity,
                                EmployeeZip = nextJobss.EmployeeZip,
                                DriverPunchoutTime = nextJobss.DriverPuncOutTime,
                                DriverPuncInTime = nextJobss.DriverPuncInTime,
                                TripFrom= nextJobss.TripFrom,
                                TripTo= nextJobss.TripTo,
                                DriverNotesfrom= nextJobss.DriverNotesFrom,
                                DriverNotesTo=nextJobss.DriverNotesTo,
                        bgcolour = nextJobss.IsReturn ? (nextJobss.DriverReturnPunchedOut ? "LightGray" : "White") : (nextJobss.DriverPunchedOut ? "LightGray" : "White"),
                                EndText = nextJobss.IsReturn ? (nextJobss.DriverReturnPunchedOut ? "Trip Ended" : "End Trip") : (nextJobss.DriverPunchedOut ? "Trip Ended" : "End Trip"),
                                EndbuttonColour = nextJobss.IsReturn ? (nextJobss.DriverReturnPunchedOut ? "LightGray" : "Red") : (nextJobss.DriverPunchedOut ? "LightGray" : "Red"),
                                EndTextColour = nextJobss.IsReturn ? (nextJobss.DriverReturnPunchedOut ? "Green" : "White") : (nextJobss.DriverPunchedOut ? "Green" : "White"),
                                BreakEntry = (nextJobss.PunchedOut) ? nextJobss.Break ?? 0 : 0.5,
                            }).ToList()
                        });
                        // Copying into a new list runs the deferred Select once here. Later reads
                        // then neither re-parse the records nor make new view-model instances.
                        NextJobList = new List<JobOrderViewModel>(nextJobTwo);
                        OnPropertyChanged(nameof(NextJobList));
                        OnPropertyChanged(nameof(HasNextJobList));
                    }
                    else
                    {
                        // A user who is not the driver of the first record gets an empty list,
                        // even though the server returned records.
                        NextJobList = new List<JobOrderViewModel>();
                        ReturnJobList = new List<JobOrderViewModel>();
                        OnPropertyChanged(nameof(NextJobList));
                        OnPropertyChanged(nameof(HasNextJobList));
                    }
                }
                else
                {
                    NextJobList = new List<JobOrderViewModel>();
                    OnPropertyChanged(nameof(NextJobList));
                    OnPropertyChanged(nameof(HasNextJobList));
                }

                return true;
            }   
            return false;
        }     
        /// <summary>
        /// A trip can appear both as an outbound and as a return record with the same Id, so
        /// IsReturn picks which one to open. With no match, a null record is passed to the page.
        /// </summary>
        public async Task ShowDetail(Guid Id, bool returntrip = false)
        {
            if (nextJobOriginalDataList != null && nextJobOriginalDataList.Count > 0)
            {
                var listObject = nextJobOriginalDataList.Where((JobOrder x) => x.Id == Id && x.IsReturn == returntrip).FirstOrDefault();
                bool checkPermissions = await JobOrderDetailsPage.CheckPermissionsAsync();

                JobOrderDetailsPage page = new JobOrderDetailsPage(listObject, checkPermissions,true);
        
                await app.RootPage.Detail.Navigation.PushAsync(page);            
            }
        }
    }
}
