/*
 * Wraps the server's REST endpoints for employees, customers, job orders, onboarding and applicant
 * documents behind typed async methods. Most methods build a relative path, sometimes with a query
 * string from CreateQuery, and pass it to the inherited SendAsync. They also pass a callback that
 * deserializes the body with Newtonsoft.Json into the response object SendAsync returns.
 * CreateUserRequest is overridden so requests built through it carry a Bearer token. A few methods
 * instead build an absolute Uri from apiUri and send it with their own HttpClient, so they never
 * pass through that override. GetAccountStatus writes identifiers into the static
 * FranchiseContact, and SignAndSubmitDocumentWithImages later reads
 * FranchiseContact.EmployeeNumber from there, so the upload relies on that earlier call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZalbeRio.Abstractions;
using ZalbeRio.Models;
using ZalbeRio.Statics;

namespace ZalbeRio.Services
{
    /// <summary>
    /// Builds on ApiServiceBase, which supplies SendAsync, CreateQuery, httpMethodCopy and the base
    /// CreateUserRequest that this class extends.
    /// </summary>
    public class ApiService : ApiServiceBase, IApiService
    {
        /// <summary>
        /// Token source used by CreateUserRequest; the token is requested again for each request,
        /// and this class keeps no copy of it.
        /// </summary>
        private readonly IAuthenticationService authenticationService;
        /// <summary>
        /// Base address taken from configuration. The self-built requests trim any trailing '/' and
        /// then add exactly one, so a base with or without a final slash gives the same URI.
        /// </summary>
        private readonly string apiUri;

        /// <summary>
        /// The config, connectivity service and injected HttpClient go to the base; this class
        /// keeps only the token source and the ApiUri value.
        /// </summary>
        public ApiService(IConfigOptions config, IAuthenticationService authenticationService, IConnectivityService connectivityService, HttpClient httpClient)
            : base(config, connectivityService, httpClient)
        {
            this.authenticationService = authenticationService;
            this.apiUri = config.ApiUri;
        }

        /// <summary>
        /// Posts the application as JSON and reads the response body as a JSON boolean. The status
        /// code is never read, so only the body decides the result. Every exception, whether from
        /// the network, the URI or an unparsable body, ends in the catch and yields false.
        /// </summary>
        public async Task<bool> SendNewEmployeeApplicationAsync(EmployeeApplication application)
        {
            // A new client is created and disposed for this call, so neither the injected client's
            // settings nor a Bearer token apply to it.
            using var httpClient = new HttpClient();

            // Declared outside the try so the catch can return it; it is still false there because
            // the assignment from deserialization never completed.
            bool result=false;

            try
            {
                // For example, an apiUri ending in "/api/" gives
                // ".../api/newsignup/employee/newapplication" with a single slash between the
                // parts.
                var uri = new Uri(apiUri.TrimEnd('/') + "/" + "newsignup/employee/newapplication");
                HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(application), Encoding.UTF8, "application/json");

                using var response = await httpClient.PostAsync(uri, httpContent);

                var jsonContent= await response.Content.ReadAsStringAsync();

                // A body that is not a JSON true or false throws here, which the catch turns into
                // false.
                result = JsonConvert.DeserializeObject<bool>(jsonContent);

                return result;
            }
            catch (Exception)
            {
                return result;
            }
        }

        /// <summary>
        /// Uses PUT with the request as the JSON body and has no try/catch, so network failures and
        /// non-boolean bodies reach the caller as exceptions instead of false.
        /// </summary>
        public async Task<bool> OnBoardNewCustomerAsync(CustomerOnBoardRequest request)
        {
            using var httpClient = new HttpClient();
            // The address is sent both as a header named Email on this private client and inside
            // the JSON body.
            httpClient.DefaultRequestHeaders.Add("Email", request.EmailAddress);

            var uri = new Uri(apiUri.TrimEnd('/') + "/" + "newsignup/customer/newapplication");
            using var response= await httpClient.PutAsync(uri, new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json"));


            var jsonContent = await response.Content.ReadAsStringAsync();

            var result = JsonConvert.DeserializeObject<bool>(jsonContent);

            return result;
        }     
        
        /// <summary>
        /// Sends an anonymous GET on its own client and reads the body as a boolean in the same way
        /// as the other self-built calls. Exceptions propagate to the caller.
        /// </summary>
        public async Task<bool> checkIfCustomer(CustomerOnBoardRequest request)
        {
            using var httpClient = new HttpClient();
    
            // The email and customer number are URL-encoded, so a '&', '+' or '#' stays part of the
            // value.
            var uri = new Uri(apiUri.TrimEnd('/') + "/" + $"newsignup/customer/isExisting?email={Uri.EscapeDataString(request.EmailAddress)}&customerNumber={request.CustomerNumber}");
            var req=new HttpRequestMessage(HttpMethod.Get, uri);

            using var response=await httpClient.SendAsync(req);
            var jsonContent = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<bool>(jsonContent);
            return result;
        }
                     
        /// <summary>
        /// The callback parses the body as an EmployeeSelf and places it on the response object, so
        /// callers read the result from Self.
        /// </summary>
        public async Task<EmployeeSelfResponse> GetEmployeeSelf()
        {
            return await SendAsync<EmployeeSelfResponse>("employees/me", HttpMethod.Get, null, (string content, EmployeeSelfResponse r) =>
            {                
                EmployeeSelf employeeSelf = JsonConvert.DeserializeObject<EmployeeSelf>(content);

                r.Self = employeeSelf;
            });
        }
        
        /// <summary>
        /// The query always starts with api-version, then holds only the optional filters that were
        /// given, then both flags, and DeviceToken only when it is non-empty. For example, with
        /// skip 20, take 10, nulls elsewhere and both flags false, the pairs are api-version=2.0,
        /// skip=20, take=10, IsDriverorders=False and IsReturnHome=False. Encoding and joining are
        /// left to CreateQuery.
        /// </summary>
        public async Task<JobOrdersResponse> GetJobOrders(DateTime? startDate = null, DateTime? endDate = null, int? skip = null, int? take = null, bool? orderTimeAscending = null,bool IsDriverorders=false,bool IsReturnHome=false,string DeviceToken=null)
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

            parameters.Add(new KeyValuePair<string, string>("api-version", "2.0"));

            if (startDate != null)
            {
                // InvariantCulture keeps the '/' separator whatever the device culture.
                parameters.Add(new KeyValuePair<string, string>("startDate", startDate.Value.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)));
            }

            if (endDate != null)
            {
                // Uses the same invariant month/day/four-digit-year pattern as startDate, so both
                // ends of the range parse alike on the server.
                parameters.Add(new KeyValuePair<string, string>("endDate", endDate.Value.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)));
            }

            if (skip != null)
            {
                // Only a value that is present reaches here, so the text is plain digits such as
                // "20", never an empty string.
                parameters.Add(new KeyValuePair<string, string>("skip", skip.ToString()));
            }

            if (take != null)
            {
                parameters.Add(new KeyValuePair<string, string>("take", take.ToString()));
            }

            if (orderTimeAscending != null)
            {
                // A bool? holding a value renders as "True" or "False", with a capital first
                // letter.
                parameters.Add(new KeyValuePair<string, string>("orderTimeAscending", orderTimeAscending.ToString()));
            }

            // Both flags are sent even when false, unlike the nullable filters above, which are
            // left out when null.
            parameters.Add(new KeyValuePair<string, string>("IsDriverorders", IsDriverorders.ToString()));
            parameters.Add(new KeyValuePair<string, string>("IsReturnHome", IsReturnHome.ToString()));
			// Null and empty tokens are both left out of the query.
			if (!string.IsNullOrEmpty(DeviceToken))
			{
                parameters.Add(new KeyValuePair<string, string>("DeviceToken", DeviceToken.ToString()));

            }

            var query = CreateQuery(parameters.ToArray());

            // The callback parses the whole body as a JobOrdersResponse but copies only JobOrders
            // and Total into r. Anything SendAsync itself set on r is left in place.
            return await SendAsync<JobOrdersResponse>("employees/job-orders" + query, HttpMethod.Get, null, (string content, JobOrdersResponse r) =>
            {
                var jsonObj = JsonConvert.DeserializeObject<JobOrdersResponse>(content);

                r.JobOrders = jsonObj.JobOrders;
                r.Total = jsonObj.Total;
            });
        }

        /// <summary>
        /// Handles filters the same way as GetJobOrders but sends no flags or device token, and it
        /// calls the QueryDriver path.
        /// </summary>
        public async Task<JobOrdersResponse> GetDriverJobOrders(DateTime? startDate = null, DateTime? endDate = null, int? skip = null, int? take = null, bool? orderTimeAscending = null)
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

            parameters.Add(new KeyValuePair<string, string>("api-version", "2.0"));

            if (startDate != null)
            {
                parameters.Add(new KeyValuePair<string, string>("startDate", startDate.Value.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)));
            }

            if (endDate != null)
            {
                parameters.Add(new KeyValuePair<string, string>("endDate", endDate.Value.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)));
            }

            if (skip != null)
            {
                parameters.Add(new KeyValuePair<string, string>("skip", skip.ToString()));
            }

            if (take != null)
            {
                parameters.Add(new KeyValuePair<string, string>("take", take.ToString()));
            }

            if (orderTimeAscending != null)
            {
                parameters.Add(new KeyValuePair<string, string>("orderTimeAscending", orderTimeAscending.ToString()));
            }

            var query = CreateQuery(parameters.ToArray());

            return await SendAsync<JobOrdersResponse>("employees/job-orders/QueryDriver" + query, HttpMethod.Get, null, (string content, JobOrdersResponse r) =>
            {
                var jsonObj = JsonConvert.DeserializeObject<JobOrdersResponse>(content);

                r.JobOrders = jsonObj.JobOrders;
                r.Total = jsonObj.Total;
            });
        }
 
        public async Task<NotificationsResponse> GetNotifications()
        {
            return await SendAsync<NotificationsResponse>("employee/Notifications", HttpMethod.Get, null, (string content, NotificationsResponse r) =>
            {
                // The body is read as a full NotificationsResponse, and only the list and its
                // Total are carried over.
                var jsonObj = JsonConvert.DeserializeObject<NotificationsResponse>(content);
                r.Notification = jsonObj.Notification;
                r.Total = jsonObj.Total;
            });
        }

        /// <summary>
        /// IsSuccess is set only inside the callback, so it keeps its default whenever the callback
        /// does not run. Data comes from the same body.
        /// </summary>
        public async Task<OnBoardingResponse> OnBoardCustomerAsync(CustomerOnBoardRequest request)
        {
            return await SendAsync<OnBoardingResponse>("onboard/customer", HttpMethod.Put, request, (string content, OnBoardingResponse r) =>
            {
                r.IsSuccess = true;
                r.Data = JsonConvert.DeserializeObject<OnBoardResponseData>(content);
            });
        }

        /// <summary>
        /// Only marks success; the body of the reply is not read.
        /// </summary>
        public async Task<OnBoardingResponse> OnBoardEmployeeAsync(EmployeeOnBoardRequest request)
        {
            return await SendAsync<OnBoardingResponse>("onboard/employee", HttpMethod.Put, request, (string content, OnBoardingResponse r) =>
            {
                r.IsSuccess = true;
            });
        }

        /// <summary>
        /// Has no callback, so the caller gets only what SendAsync itself puts on the HttpResponse.
        /// </summary>
        public async Task<HttpResponse> SendEmployeeApplicationAsync(EmployeeApplication application)
        {
            return await SendAsync<HttpResponse>("onboard/employee/application", HttpMethod.Post, application);
        }

        public async Task<OrderHeadersResponse> GetOrderHeadersAsync(DateTime startDate, DateTime endDate)
        {
            // Both dates are required here and formatted invariantly. Unlike the job-order calls,
            // no api-version is added.
            var query = CreateQuery(
                new KeyValuePair<string, string>("startDate", startDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)),
                new KeyValuePair<string, string>("endDate", endDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)));

            return await SendAsync<OrderHeadersResponse>("customers/orders/headers" + query, HttpMethod.Get, null, (string content, OrderHeadersResponse r) =>
            {
                r.OrderHeaders = JsonConvert.DeserializeObject<OrderHeader[]>(content);
            });
        }

        /// <summary>
        /// Same endpoint and mapping as the ranged overload, with no query string.
        /// </summary>
        public async Task<OrderHeadersResponse> GetOrderHeadersAsync()
        {
            return await SendAsync<OrderHeadersResponse>("customers/orders/headers", HttpMethod.Get, null, (string content, OrderHeadersResponse r) =>
            {
                r.OrderHeaders = JsonConvert.DeserializeObject<OrderHeader[]>(content);
            });
        }

        public async Task<OrderItemSummariesResponse> GetOrderItemSummariesAsync(Guid orderId)
        {
            // The Guid is interpolated in its default hyphenated 36-character form.
            return await SendAsync<OrderItemSummariesResponse>($"customers/orders/{orderId}/items", HttpMethod.Get, null, (string content, OrderItemSummariesResponse r) =>
            {
                r.Items = JsonConvert.DeserializeObject<OrderItemSummary[]>(content);
            });
        }

        public async Task<OrderFullfillmentsResponse> GetOrderFullfillmentsAsync(Guid orderId)
        {
            return await SendAsync<OrderFullfillmentsResponse>($"customers/orders/{orderId}/fullfillments", HttpMethod.Get, null, (string content, OrderFullfillmentsResponse r) =>
            {
                r.Fullfillments = JsonConvert.DeserializeObject<OrderFullfillment[]>(content);
            });
        }

        /// <summary>
        /// The item id goes into the path after "items", and the reply is parsed as a single
        /// OrderFullfillment.
        /// </summary>
        public async Task<OrderFullfillmentResponse> GetOrderFullfillmentAsync(Guid orderId, Guid orderItemId)
        {
            return await SendAsync<OrderFullfillmentResponse>($"customers/orders/{orderId}/items/{orderItemId}", HttpMethod.Get, null, (string content, OrderFullfillmentResponse r) =>
            {
                r.Fullfillment = JsonConvert.DeserializeObject<OrderFullfillment>(content);
            });
        }

        public async Task<OrderHeaderResponse> GetOrderHeaderAsync(Guid orderId)
        {
            return await SendAsync<OrderHeaderResponse>($"customers/orders/{orderId}/header", HttpMethod.Get, null, (string content, OrderHeaderResponse r) =>
            {
                r.OrderHeader = JsonConvert.DeserializeObject<OrderHeader>(content);
            });
        }

        public async Task<PositionsResponse> GetPositionsAsync()
        {
            return await SendAsync<PositionsResponse>("customers/positions", HttpMethod.Get, null, (string content, PositionsResponse r) =>
            {
                r.Positions = JsonConvert.DeserializeObject<Position[]>(content);
            });
        }

        public async Task<OrderHeaderResponse> CreateOrder(IEnumerable<WeeklyItems> weeklyItems)
        {
            // The weekly items become the POST body, and the reply is parsed as the header of the
            // created order.
            return await SendAsync<OrderHeaderResponse>("customers/orders", HttpMethod.Post, weeklyItems, (string content, OrderHeaderResponse r) =>
            {
                r.OrderHeader = JsonConvert.DeserializeObject<OrderHeader>(content);
            });
        }

        public async Task<LeaveRequestResponse> CreateLeaveRequest(LeaveRequestModel leaveRequest)
        {
            return await SendAsync<LeaveRequestResponse>("Leave/LeaveRequest/Create", HttpMethod.Post, leaveRequest, (string content, LeaveRequestResponse r) =>
            {
                // The body is parsed as a whole LeaveRequestResponse, and only its res member is
                // copied into r.
                r.res = JsonConvert.DeserializeObject<LeaveRequestResponse>(content).res;
            });
        }

        public async Task<HttpResponse> UpdateFullfillmentAsync(OrderFullfillment orderFullfillment)
        {
            // SendAsync is typed with OrderHeaderResponse, and the awaited value is returned as an
            // HttpResponse, which the compiler accepts through an implicit conversion. With no
            // callback, the body is not mapped.
            return await SendAsync<OrderHeaderResponse>($"customers/orders/{orderFullfillment.OrderId}/fullfillments/{orderFullfillment.Id}", HttpMethod.Put, orderFullfillment);
        }

        public async Task<HttpResponse> UpdateFullfillmentsAsync(OrderFullfillment[] orderFullfillments)
        {
            // Sends the whole array as one PUT body to a single path instead of one call per
            // fulfillment.
            return await SendAsync<OrderHeaderResponse>($"customers/fullfillments", HttpMethod.Put, orderFullfillments);
        }

        public async Task<HttpResponse> CancelOrderAsync(Guid orderId)
        {
            // A POST with no body; the order id in the path is the only input.
            return await SendAsync<HttpResponse>($"customers/orders/{orderId}/cancel", HttpMethod.Post);
        }

        public async Task<HttpResponse> DisableAccount(Guid Id, bool isEmployee)
        {
            // isEmployee picks the endpoint and is also sent as the status value. True always goes
            // to the employee endpoint and false always goes to the customer endpoint, so an
            // employee can never be sent false from here.
            if (isEmployee) return await SendAsync<HttpResponse>($"employees/SetEmpAccountStatus/{Id}/{isEmployee}", HttpMethod.Post);
            return await SendAsync<HttpResponse>($"customers/SetCustAccountStatus/{Id}/{isEmployee}", HttpMethod.Post);
        }
        /// <summary>
        /// A PUT on the same order path that CopyOrderAsync uses, carrying the weekly items as the
        /// body.
        /// </summary>
        public async Task<HttpResponse> AddToOrderAsync(Guid orderId, IEnumerable<WeeklyItems> weeklyItems)
        {
            return await SendAsync<HttpResponse>($"customers/orders/{orderId}", HttpMethod.Put, weeklyItems);
        }

        public async Task<HttpResponse> CancelOrderItemAsync(Guid orderId, Guid itemId)
        {
            // Both the order id and the fulfillment id are path segments, and no body is sent.
            return await SendAsync<HttpResponse>($"customers/orders/{orderId}/fullfillments/{itemId}/cancel", HttpMethod.Post);
        }

        public async Task<OrderFullfillmentsResponse> GetOverdueTimeConfirmationsAsync()
        {
            // The body is a bare array of fulfillments, parsed into Fullfillments.
            return await SendAsync<OrderFullfillmentsResponse>("customers/fullfillments/timeconfirmationoverdue", HttpMethod.Get, null, (string content, OrderFullfillmentsResponse r) =>
            {
                r.Fullfillments = JsonConvert.DeserializeObject<OrderFullfillment[]>(content);
            });
        }

        public async Task<CustomerSummaryResponse> GetCustomerSummaryAsync(string customerId)
        {
            return await SendAsync<CustomerSummaryResponse>("customers/summary", HttpMethod.Get, null, (string content, CustomerSummaryResponse r) =>
            {
                r.CustomerSummary = JsonConvert.DeserializeObject<CustomerSummary>(content);
            });
        }

        public async Task<OrderHeaderResponse> CopyOrderAsync(Guid orderId)
        {
            // Uses the base's httpMethodCopy instead of a standard verb. The path is the same as
            // in AddToOrderAsync, so only the method tells the two calls apart.
            return await SendAsync<OrderHeaderResponse>($"customers/orders/{orderId}", httpMethodCopy, null, (string content, OrderHeaderResponse r) =>
            {
                r.OrderHeader = JsonConvert.DeserializeObject<OrderHeader>(content);
            });
        }

        public async Task<JobOrdersResponse> GetOverdueEmployeeTimeslipsAsync()
        {
            return await SendAsync<JobOrdersResponse>("employees/timeslips/late", HttpMethod.Get, null, (string content, JobOrdersResponse r) =>
            {
                // This endpoint returns a bare JobOrder array, unlike GetJobOrders, which reads an
                // object with JobOrders and Total. Total is therefore not set here.
                r.JobOrders = JsonConvert.DeserializeObject<JobOrder[]>(content);
            });
        }

        public async Task<EmployeeSummaryResponse> GetEmployeeSummaryAsync(string employeeId)
        {
            return await SendAsync<EmployeeSummaryResponse>("employees/summary", HttpMethod.Get, null, (string content, EmployeeSummaryResponse r) =>
            {
                r.Summary = JsonConvert.DeserializeObject<EmployeeSummary>(content);
            });
        }

        public async Task<ProfileImageResponse> GetEmployeeProfileImageAsync(Guid employeeId)
        {
            return await SendAsync<ProfileImageResponse>($"employees/{employeeId}/profile-image", HttpMethod.Get, null, (string content, ProfileImageResponse r) =>
            {
                // The reply is parsed into a single ProfileImage object.
                r.ProfileImage = JsonConvert.DeserializeObject<ProfileImage>(content);
            });
        }

        public async Task<DateTimeResponse> PunchIn(Guid jobOrderId)
        {
            // The api-version is written straight into the path here, whereas PunchOut adds it
            // through CreateQuery.
            return await SendAsync<DateTimeResponse>($"employees/job-orders/{jobOrderId}/punch-in?api-version=2.0", HttpMethod.Post, null, (string content, DateTimeResponse r) =>
            {
                // The body is a JSON date value, parsed into DateTime by Newtonsoft.
                r.DateTime = JsonConvert.DeserializeObject<DateTime>(content);
            });
        }

        /// <summary>
        /// The query always has api-version=2.0 and IsReturn, for example IsReturn=False when the
        /// default is kept.
        /// </summary>
        public async Task<DateTimeResponse> DriverPunchIn(Guid jobOrderId,bool IsReturn=false)
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

            parameters.Add(new KeyValuePair<string, string>("api-version", "2.0"));
            parameters.Add(new KeyValuePair<string, string>("IsReturn", IsReturn.ToString()));

            var query = CreateQuery(parameters.ToArray());
            return await SendAsync<DateTimeResponse>($"employees/job-orders/{jobOrderId}/driver-punch-in{query}", HttpMethod.Post, null, (string content, DateTimeResponse r) =>
            {
                r.DateTime = JsonConvert.DeserializeObject<DateTime>(content);
            });
        }

        /// <summary>
        /// empstatus chooses both the endpoint and the model, and it also appears as the last path
        /// segment. Both branches return IsDisabled and copy franchise details into the static
        /// FranchiseContact.
        /// </summary>
        public async  Task<bool> GetAccountStatus(Guid id,bool empstatus=false)
		{
            if (empstatus)
            {
                var response = await SendAsync<EmployeeSelfResponse>($"employees/GetEmpStatus/{id}/{empstatus}", HttpMethod.Get, null, (string content, EmployeeSelfResponse r) =>
                {
                    EmployeeSelf employeeSelf = JsonConvert.DeserializeObject<EmployeeSelf>(content);

                    r.Self = employeeSelf;
                });

                // The ?? operator binds tighter than ?:, so this is (IsDisabled ?? false) ? true :
                // false. A null Self therefore gives false.
                bool result = response.Self?.IsDisabled ?? false ? true : false;

                // Overwrites shared static state. A null Self writes null into the franchise
                // fields.
                FranchiseContact.FranhiseId = response.Self?.FranchiseId;
                FranchiseContact.FranchiseNumber = response.Self?.FranchiseNumber;
                // Stores the id in its hyphenated string form. SignAndSubmitDocumentWithImages
                // later sends it as the employeeID form field.
                FranchiseContact.EmployeeNumber= id.ToString();
                return result;
            }
            else
            {
                var response = await SendAsync<CustomerSelfResponse>($"customers/GetCustStatus/{id}/{empstatus}", HttpMethod.Get, null, (string content, CustomerSelfResponse r) =>
                {
                    CustomerDetails customerDetails = JsonConvert.DeserializeObject<CustomerDetails>(content);

                    r.Self = customerDetails;
                });
                // Same null handling as the employee branch, but with the CustomerDetails model.
                bool result = response.Self?.IsDisabled ?? false ? true : false;

                // The customer branch leaves EmployeeNumber as it was, so a value from an earlier
                // employee call remains.
                FranchiseContact.FranhiseId = response.Self?.FranchiseId;
                FranchiseContact.FranchiseNumber = response.Self?.FranchiseNumber;

                return result;
            }
        }
        /// <summary>
        /// Parameter order is api-version, then breakHours if given, then IsReturn, which is always
        /// sent. For example, 0.5 and true give api-version=2.0, breakHours=0.5 and IsReturn=True.
        /// </summary>
        public async Task<DateTimeResponse> DriverPunchOut(Guid jobOrderId, double? breakDuration = null,bool IsReturn=false)
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

            parameters.Add(new KeyValuePair<string, string>("api-version", "2.0"));

            if (breakDuration != null)
            {
                // breakDuration is formatted with InvariantCulture, so 0.5 never goes out as "0,5".
                // The parameter is sent under the name breakHours.
                parameters.Add(new KeyValuePair<string, string>("breakHours", breakDuration.Value.ToString(CultureInfo.InvariantCulture)));
            }
            parameters.Add(new KeyValuePair<string, string>("IsReturn", IsReturn.ToString()));

            var query = CreateQuery(parameters.ToArray());
            return await SendAsync<DateTimeResponse>($"employees/job-orders/{jobOrderId}/driver-punch-out{query}", HttpMethod.Post, null, (string content, DateTimeResponse r) =>
            {
                r.DateTime = JsonConvert.DeserializeObject<DateTime>(content);
            });
        }
        /// <summary>
        /// Same break handling as DriverPunchOut, but with no IsReturn flag and the punch-out path.
        /// </summary>
        public async Task<DateTimeResponse> PunchOut(Guid jobOrderId, double? breakDuration = null)
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

            parameters.Add(new KeyValuePair<string, string>("api-version", "2.0"));

            if (breakDuration != null)
            {
                parameters.Add(new KeyValuePair<string, string>("breakHours", breakDuration.Value.ToString(CultureInfo.InvariantCulture)));
            }

            var query = CreateQuery(parameters.ToArray());
            return await SendAsync<DateTimeResponse>($"employees/job-orders/{jobOrderId}/punch-out{query}", HttpMethod.Post, null, (string content, DateTimeResponse r) =>
            {
                r.DateTime = JsonConvert.DeserializeObject<DateTime>(content);
            });
        }

        /// <summary>
        /// The two dates are always sent, while after and maxTake are added only when given.
        /// </summary>
        public async Task<AvailableJobOrdersResponse> GetAvailableJobOrders(DateTime startDate, DateTime endDate, DateTime? after = null, int? maxTake = null)
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("api-version", "2.0"),
                new KeyValuePair<string, string>("startDate", startDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)),
                new KeyValuePair<string, string>("endDate", endDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture))
            };

            if (after != null)
            {
                // The "o" round-trip format keeps fractional seconds and writes "Z" for UTC
                // values, an offset for local values, and nothing for unspecified ones.
                parameters.Add(new KeyValuePair<string, string>("after", after.Value.ToString("o")));
            }

            if (maxTake != null)
            {
                parameters.Add(new KeyValuePair<string, string>("maxTake", maxTake.Value.ToString()));
            }

            var query = CreateQuery(parameters.ToArray());
            return await SendAsync<AvailableJobOrdersResponse>("employees/job-orders/available" + query, HttpMethod.Get, null, (string content, AvailableJobOrdersResponse r) =>
            {
                // Four fields are copied from the parsed body; any other state on r is left as
                // SendAsync set it.
                var obj = JsonConvert.DeserializeObject<AvailableJobOrdersResponse>(content);

                r.JobOrders = obj.JobOrders;
                r.LastShiftStart = obj.LastShiftStart;
                r.TotalTaken = obj.TotalTaken;
                r.TotalUnqualified = obj.TotalUnqualified;
            });
        }

        public async Task<HttpResponse> RequestJobOrder(Guid availableJobOrderId)
        {
            // RequestJobOrder and UnrequestJobOrder differ only in the last path segment. Both are
            // POSTs with no body and put the version in the path.
            return await SendAsync<HttpResponse>($"employees/job-orders/available/{availableJobOrderId}/request?api-version=2.0", HttpMethod.Post);
        }

        public async Task<HttpResponse> UnrequestJobOrder(Guid availableJobOrderId)
        {
            return await SendAsync<HttpResponse>($"employees/job-orders/available/{availableJobOrderId}/unrequest?api-version=2.0", HttpMethod.Post);
        }

        public async Task<HttpResponse> ApproveJobOrder(Guid availableJobOrderId,string emailAddress)
        {
            // The job id and the email address are both path segments, followed by ApproveJob and
            // the version.
            return await SendAsync<HttpResponse>($"employees/job-orders/available/{availableJobOrderId}/{emailAddress}/ApproveJob?api-version=2.0", HttpMethod.Post);
        }

        public async Task<FranchisesResponse> GetFranchises()
        {
            return await SendAsync<FranchisesResponse>("franchises", HttpMethod.Get, null, (string content, FranchisesResponse r) =>
            {
                r.Franchises = JsonConvert.DeserializeObject<Franchise[]>(content);
            });
        }

        /// <summary>
        /// Runs for requests that go through the base request pipeline. The base first builds the
        /// request, then a token is awaited on every call and set as the Bearer Authorization
        /// header, replacing any the base set.
        /// </summary>
        protected override async Task<HttpRequestMessage> CreateUserRequest(string uri, HttpMethod method, object content)
        {
            var request = await base.CreateUserRequest(uri, method, content);
            var token = await authenticationService.GetTokenAsync();

            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            return request;
        }

        /// <summary>
        /// The callback copies each listed profile field from the parsed body into r one by one;
        /// members not listed here are not copied.
        /// </summary>
        public async Task<ProfileResponse> GetProfileDetailsAsync(Guid Id,bool Type=false)
        {
            return await SendAsync<ProfileResponse>($"employees/GetProfile/{Id}", HttpMethod.Get, null, (string content, ProfileResponse r) =>
            {
                var data= JsonConvert.DeserializeObject<ProfileResponse>(content);
                r.FirstName = data.FirstName;
                r.LastName = data.LastName;
                r.Email = data.Email;
                r.EveningPhone =data.EveningPhone;
                r.EmployeeNo = data.EmployeeNo;
                r.Status = data.Status;
                r.DayPhone = data.DayPhone;
                r.Address1=data.Address1;
                r.Address2=data.Address2;
                r.City=data.City;
                r.ZipCode=data.ZipCode;
                r.State=data.State;
                r.states = data.states;
            });
        }

        public async Task<HttpResponse> UpdateProfile(ProfileResponse model)
        {
            // Passes an explicit null callback, so the reply body is ignored and only SendAsync's
            // own result is returned.
            return await SendAsync<HttpResponse>("employees/UpdateProfile", HttpMethod.Post, model, null);
        }

        /// <summary>
        /// Unlike the other SendAsync wrappers, this one turns any exception into null. Callers
        /// must therefore handle null as well as responses with errors.
        /// </summary>
        public async Task<ApplicantDocumentsResponse> GetApplicantDocuments()
        {
            try
            {
                return await SendAsync<ApplicantDocumentsResponse>("employees/GetApplicantDocuments", HttpMethod.Get, null, (string content, ApplicantDocumentsResponse r) =>
                {
                    r.DocumentList = JsonConvert.DeserializeObject<ApplicantDocuments[]>(content);
                });
            }
            catch(TaskCanceledException)
            {
                // Handle legitimate task cancellations (timeouts, user cancellations, etc.)
                Console.WriteLine("API call was cancelled.");
                return null;
            }
            catch (Exception ex)
            {
                // Only the message is written out, and the exception itself goes no further.
                Console.WriteLine("An error occurred: " + ex.Message);
                return null;
            }

        }

        /// <summary>
        /// The captured local is replaced by the deserialized body rather than filling r. If the
        /// call fails, the caller gets SendAsync's response with its errors, or null without a
        /// connection.
        /// </summary>
        public async Task<HttpResponse> SignAndSubmitDocument(ApplicantDocuments model)
        {
            var data = new HttpResponse();
            var response = await SendAsync<HttpResponse>("employees/SignAndSubmitDocument", HttpMethod.Post, model, (string content, HttpResponse r) =>
            {
                 data = JsonConvert.DeserializeObject<HttpResponse>(content);
              
            });
            // Comparing with false instead of using ! means a null response makes the test false,
            // so the null is returned as is.
            return response?.HasErrors == false ? data : response;
        }

        /// <summary>
        /// Sends the document as the body of a GET. It returns data, which stays a new HttpResponse
        /// when the callback does not run, so errors from SendAsync are not passed back as they are
        /// in SignAndSubmitDocument.
        /// </summary>
        public async Task<HttpResponse> CheckIfDocumentIsAlreadySignedAndSubmitted(ApplicantDocuments document)
        {
            var data = new HttpResponse();
            await SendAsync<HttpResponse>("employees/IsDocumentAlreadySigned", HttpMethod.Get, document, (string content, HttpResponse r) =>
            {
                data = JsonConvert.DeserializeObject<HttpResponse>(content);

            });
            return data;
        }

        /// <summary>
        /// The upload uses its own client and multipart form fields, so it carries no Bearer token.
        /// A failing status is turned into an exception by EnsureSuccessStatusCode, then logged. The
        /// caller gets an empty HttpResponse on success, and one with its Error set on failure.
        /// </summary>
        public async Task<HttpResponse> SignAndSubmitDocumentWithImages(ApplicantDocuments document, string imageOne, string imageTwo)
        {
            var data = new HttpResponse();

            try
            {
                using var httpClient = new HttpClient();

                // Construct the request message
                var uri = new Uri($"{apiUri.TrimEnd('/')}/images/SignAndSubmitDocumentWithImages");
                // The URI is absolute and built from apiUri like the other self-built calls, so
                // the base request pipeline and CreateUserRequest are not used.
                var request = new HttpRequestMessage(HttpMethod.Post, uri);

                // Add your content to the request
                var multipartContent = new MultipartFormDataContent
                {
                    {new StringContent(imageOne) , "ImageBase64"},
                    {new StringContent(imageTwo) , "ImageBase64Two"},
                    {new StringContent(document.Id) , "documentID"},
                    {new StringContent(FranchiseContact.EmployeeNumber) , "employeeID"},
                };

                // The form fields above read FranchiseContact.EmployeeNumber, which in this class
                // only the employee branch of GetAccountStatus sets. A null image, document id or
                // employee number makes StringContent throw ArgumentNullException, which the
                // general catch turns into API_ERROR.
                request.Content = multipartContent;

                // Send the request
                using var response = await httpClient.SendAsync(request);

                // A non-success status becomes an HttpRequestException here, and connection
                // failures surface as that same type. A timeout surfaces as TaskCanceledException
                // and so ends in the general catch.
                response.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException httpRequestException)
            {
                // Handle exceptions related to HTTP requests
                Console.WriteLine("HTTP Request Exception: " + httpRequestException.Message);
                // Request and status failures get COMM_ERROR; both codes carry the same message,
                // so only Code tells them apart.
                data.Error = new Error { Code = "COMM_ERROR", Message = "An error occurred while communicating with the server." };
            }
            catch (Exception ex)
            {
                // Handle other exceptions
                Console.WriteLine("An error occurred: " + ex.Message);
                data.Error = new Error { Code = "API_ERROR", Message = "An error occurred while communicating with the server." };
            }

            // The reply body is never read, so on success the caller gets an HttpResponse with no
            // Error and nothing else set.
            return data;
        }


        /// <summary>
        /// Follows the same pattern as SignAndSubmitDocument, posting a PackageAssignDetail to the
        /// government document endpoint.
        /// </summary>
        public async Task<HttpResponse> SignAndSubmitDocumentGovernment(PackageAssignDetail model)
        {
            var data = new HttpResponse();
            var response = await SendAsync<HttpResponse>("employees/SignAndSubmitDocumentGovernment", HttpMethod.Post, model, (string content, HttpResponse r) =>
            {
                data = JsonConvert.DeserializeObject<HttpResponse>(content);

            });
            return response?.HasErrors == false ? data : response;
        }

        public async Task<bool> IsNewApplicantDocumentsAvailable(string employeeId)
        {
            var data = new HttpResponse();
            // The callback replaces data with the parsed body instead of filling r.
            await SendAsync<HttpResponse>("employees/IsNewApplicantDocumentsAvailable", HttpMethod.Get,  null, (string content, HttpResponse r) =>
            {
                data = JsonConvert.DeserializeObject<HttpResponse>(content);

            });
            // Reads Result from whichever HttpResponse data refers to. When the callback does not
            // run, that is a freshly constructed instance.
            return data.Result;
        }

        public async Task<ApplicationMainResponse> GetApplicationMain()
        {
            return await SendAsync<ApplicationMainResponse>("employees/GetApplicationMain", HttpMethod.Get, null, (string content, ApplicationMainResponse r) =>
            {
                // The body is parsed as a single ApplicationMain and stored on applicationMains.
                var data= JsonConvert.DeserializeObject<ApplicationMain>(content);
                r.applicationMains = data;
            });
        }
    }
}
