/*
 * Declares the asynchronous contract the app uses for its remote calls. It covers customer and
 * employee onboarding, employee applications, job and driver orders, order headers, items and
 * fulfillments, punching in and out, leave requests, available jobs, profiles, franchises and
 * onboarding documents. Every member returns a Task, so callers await each result. Lookups come
 * back as typed response models, while most changes return an HttpResponse and a few return bool.
 * Many calls take a Guid for the order, item, job order or account they act on, and the interface
 * is reached through the ApiService property of ISnapServiceLocator.
 */
using System;
using System.Threading.Tasks;
using ZalbeRio.Models;

namespace ZalbeRio.Abstractions
{
    public interface IApiService
    {
        Task<bool> checkIfCustomer(CustomerOnBoardRequest request);
        Task<bool> OnBoardNewCustomerAsync(CustomerOnBoardRequest request);
        Task<bool> SendNewEmployeeApplicationAsync(EmployeeApplication application);
        Task<EmployeeSelfResponse> GetEmployeeSelf();
        Task<OnBoardingResponse> OnBoardCustomerAsync(CustomerOnBoardRequest request);
        Task<OnBoardingResponse> OnBoardEmployeeAsync(EmployeeOnBoardRequest request);
        Task<HttpResponse> SendEmployeeApplicationAsync(EmployeeApplication application);
        /// <summary>
        /// Every filter is optional. Dates, paging (skip, take) and sort order default to null, the
        /// driver and return-home flags to false, and the device token to null, so callers pass
        /// only the filters they need.
        /// </summary>
        Task<JobOrdersResponse> GetJobOrders(DateTime? startDate = null, DateTime? endDate = null, int? skip = null, int? take = null, bool? orderTimeAscending = null, bool IsDriverorders = false, bool IsReturnHome = false, string DeviceToken = null);
        Task<JobOrdersResponse> GetDriverJobOrders(DateTime? startDate = null, DateTime? endDate = null, int? skip = null, int? take = null, bool? orderTimeAscending = null);
        Task<NotificationsResponse> GetNotifications();
        /// <summary>
        /// This overload is bounded by a required start and end date, while the overload below
        /// takes no range at all.
        /// </summary>
        Task<OrderHeadersResponse> GetOrderHeadersAsync(DateTime startDate, DateTime endDate);
        Task<OrderHeadersResponse> GetOrderHeadersAsync();
        Task<OrderFullfillmentsResponse> GetOrderFullfillmentsAsync(Guid orderId);
        Task<OrderFullfillmentResponse> GetOrderFullfillmentAsync(Guid orderId, Guid orderItemId);
        Task<OrderItemSummariesResponse> GetOrderItemSummariesAsync(Guid orderId);
        Task<OrderHeaderResponse> GetOrderHeaderAsync(Guid orderId);
        Task<PositionsResponse> GetPositionsAsync();
        /// <summary>
        /// Takes the weekly items for a new order and returns an OrderHeaderResponse rather than a
        /// bare HttpResponse.
        /// </summary>
        Task<OrderHeaderResponse> CreateOrder(System.Collections.Generic.IEnumerable<WeeklyItems> weeklyItems);
        Task<LeaveRequestResponse> CreateLeaveRequest(LeaveRequestModel leaveRequest);
        Task<HttpResponse> UpdateFullfillmentAsync(OrderFullfillment orderFullfillment);
        Task<HttpResponse> UpdateFullfillmentsAsync(OrderFullfillment[] orderFullfillments);
        Task<HttpResponse> CancelOrderAsync(Guid orderId);
        Task<HttpResponse> ApproveJobOrder(Guid orderId, string emailAddress);
        Task<HttpResponse> AddToOrderAsync(Guid orderId, System.Collections.Generic.IEnumerable<WeeklyItems> weeklyItems);
        Task<HttpResponse> CancelOrderItemAsync(Guid orderId, Guid itemId);
        Task<OrderFullfillmentsResponse> GetOverdueTimeConfirmationsAsync();
        Task<CustomerSummaryResponse> GetCustomerSummaryAsync(string customerId);
        Task<OrderHeaderResponse> CopyOrderAsync(Guid orderId);
        Task<JobOrdersResponse> GetOverdueEmployeeTimeslipsAsync();
        Task<EmployeeSummaryResponse> GetEmployeeSummaryAsync(string employeeId);
        Task<ProfileImageResponse> GetEmployeeProfileImageAsync(Guid employeeId);
        Task<HttpResponse> DisableAccount(Guid Id, bool isEmployee);
        Task<DateTimeResponse> PunchIn(Guid jobOrderId);
        /// <summary>
        /// IsReturn is optional and defaults to false; in their signatures, the driver punch calls
        /// differ from PunchIn and PunchOut only by this flag.
        /// </summary>
        Task<DateTimeResponse> DriverPunchIn(Guid jobOrderId, bool IsReturn = false);

        /// <summary>
        /// empstatus is optional and defaults to false, unlike the isEmployee flag that
        /// DisableAccount requires.
        /// </summary>
        Task<bool> GetAccountStatus(Guid id, bool empstatus = false);

        /// <summary>
        /// breakDuration is an optional double that is null when the caller leaves it out.
        /// </summary>
        Task<DateTimeResponse> PunchOut(Guid jobOrderId, double? breakDuration = null);
        Task<DateTimeResponse> DriverPunchOut(Guid jobOrderId, double? breakDuration = null, bool IsReturn = false);

        /// <summary>
        /// after and maxTake are optional, on top of the required start and end dates.
        /// </summary>
        Task<AvailableJobOrdersResponse> GetAvailableJobOrders(DateTime startDate, DateTime endDate, DateTime? after = null, int? maxTake = null);
        Task<HttpResponse> RequestJobOrder(Guid availableJobOrderId);
        Task<HttpResponse> UnrequestJobOrder(Guid availableJobOrderId);
        Task<FranchisesResponse> GetFranchises();
        /// <summary>
        /// The bool type argument is required, and UpdateProfile takes the same ProfileResponse
        /// model back.
        /// </summary>
        Task<ProfileResponse> GetProfileDetailsAsync(Guid id, bool type);
        Task<HttpResponse> UpdateProfile(ProfileResponse model);

        // Onboarding
        Task<ApplicantDocumentsResponse> GetApplicantDocuments();
        Task<HttpResponse> SignAndSubmitDocument(ApplicantDocuments model);
        /// <summary>
        /// Same as SignAndSubmitDocument, but two extra images are passed as strings.
        /// </summary>
        Task<HttpResponse> SignAndSubmitDocumentWithImages(ApplicantDocuments model, string imageOne, string imageTwo);
        /// <summary>
        /// Government documents use a PackageAssignDetail rather than an ApplicantDocuments model.
        /// </summary>
        Task<HttpResponse> SignAndSubmitDocumentGovernment(PackageAssignDetail model);
        Task<HttpResponse> CheckIfDocumentIsAlreadySignedAndSubmitted(ApplicantDocuments document);
        /// <summary>
        /// Takes the employee id as a string, unlike the Guid ids used by most other calls.
        /// </summary>
        Task<bool> IsNewApplicantDocumentsAvailable(string employeeId);

        Task<ApplicationMainResponse> GetApplicationMain();
    }
}
