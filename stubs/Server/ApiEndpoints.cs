// Part of the stand-in for the back end: the REST API under /api/ for sign-up, accounts and onboarding,
// the employee's jobs, punches, driver trips, available jobs, notifications, leave, profile, documents
// and the notification-hub installations. The customer's calls are in CustomerEndpoints.cs.
using System.Globalization;
using System.Text.RegularExpressions;
using ZalbeRio.Models;

namespace ZalbeRio.Server
{
    public static class ApiEndpoints
    {
        private const string DefaultPhoto = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

        /// <summary>
        /// Maps one API call. role: null = anyone, "user" = any signed-in user, "e" = employee, "c" = customer.
        /// Handlers run one at a time against the store.
        /// </summary>
        public static void Api(WebApplication app, Store store, string method, string pattern, string role, Func<Call, IResult> handler)
        {
            app.MapMethods("/api/" + pattern, new[] { method }, async (HttpContext http) =>
            {
                var call = await Call.Create(http, store);

                if (role != null && call.Caller == null)
                {
                    return Json.Text("Unauthorized", 401);
                }

                if (role != null && role != "user" && call.Caller.Type != role)
                {
                    return Json.Text("Forbidden", 403);
                }

                lock (store)
                {
                    return handler(call);
                }
            });
        }

        public static void Map(WebApplication app, Store store)
        {
            void Api(string method, string pattern, string role, Func<Call, IResult> handler) => ApiEndpoints.Api(app, store, method, pattern, role, handler);

            // Sign-up, without a token.
            Api("GET", "newsignup", null, c => Json.Send(c.Store.Franchises.Select(f => new FranchiseResult { Id = f.Id, Name = f.Name, CostCenters = f.CostCenters })));

            Api("GET", "newsignup/customer/isExisting", null, c =>
            {
                var customer = CustomerByNumber(c.Store, c.Query("customerNumber"));
                return Json.Send(customer != null && Store.SameEmail(customer.Email, c.Query("email")));
            });

            Api("PUT", "newsignup/customer/newapplication", null, c =>
            {
                var request = c.Read<CustomerOnBoardRequest>();
                var email = request?.EmailAddress ?? c.Http.Request.Headers["Email"].ToString();
                var customer = c.Store.Customers.FirstOrDefault(x => x.Number == request?.CustomerNumber);

                if (customer == null || !Store.SameEmail(customer.Email, email))
                {
                    return Json.Send(false);
                }

                return Json.Send(LinkOrWait(c.Store, email, customer.Id, "c", e => customer.PendingEmail = e));
            });

            Api("POST", "newsignup/employee/newapplication", null, c =>
            {
                var employee = NewApplicant(c.Store, c.Read<EmployeeApplication>());

                if (employee == null)
                {
                    return Json.Send(false);
                }

                return Json.Send(LinkOrWait(c.Store, employee.Email, employee.Id, "e", e => employee.PendingEmail = e));
            });

            Api("POST", "images/SignAndSubmitDocumentWithImages", null, c =>
            {
                var employee = c.Store.Employee(Guid.TryParse(c.Field("employeeID"), out var id) ? id : Guid.Empty);
                var document = c.Store.Document(c.Field("documentID"));

                if (employee == null || document == null)
                {
                    return Json.NotFound();
                }

                var images = new[] { c.Field("ImageBase64"), c.Field("ImageBase64Two") }.Where(i => !string.IsNullOrEmpty(i)).ToList();
                Sign(c.Store, employee.Id, document.Id, employee.Name, null, images);
                return Json.Send(new { Result = true });
            });

            // Account status and onboarding.
            Api("GET", "employees/me", "e", c => c.Employee == null ? Json.NotFound() : Json.Send(c.Store.Self(c.Employee)));

            Api("GET", "employees/GetEmpStatus/{id}/{flag}", "user", c =>
            {
                var employee = c.Store.Employee(c.Id()) ?? c.Employee;
                return employee == null ? Json.NotFound() : Json.Send(c.Store.Self(employee));
            });

            Api("GET", "customers/GetCustStatus/{id}/{flag}", "user", c =>
            {
                var customer = c.Store.Customer(c.Id()) ?? c.Customer;

                if (customer == null)
                {
                    return Json.NotFound();
                }

                return Json.Send(new CustomerDetails { Name = customer.Name, IsDisabled = customer.IsDisabled, FranchiseId = customer.FranchiseId.ToString(), FranchiseNumber = c.Store.Franchise(customer.FranchiseId)?.Phone });
            });

            Api("PUT", "onboard/customer", "user", c =>
            {
                var request = c.Read<CustomerOnBoardRequest>();
                var customer = c.Store.Customers.FirstOrDefault(x => x.Number == request?.CustomerNumber);
                var refused = Enrol(c, customer?.Id, customer?.Email, request?.EmailAddress, "CustomerNumber", "c");

                return refused ?? Json.Send(new OnBoardResponseData { Id = customer.Id });
            });

            Api("PUT", "onboard/employee", "user", c =>
            {
                var request = c.Read<EmployeeOnBoardRequest>();
                var number = request?.EmployeeNumber?.Trim();
                var employee = c.Store.Employees.FirstOrDefault(x => !string.IsNullOrEmpty(number) && x.Number == number);

                return Enrol(c, employee?.Id, employee?.Email, request?.EmailAddress, "EmployeeNumber", "e") ?? Json.Ok();
            });

            Api("POST", "onboard/employee/application", "user", c =>
            {
                var application = c.Read<EmployeeApplication>();
                var employee = NewApplicant(c.Store, application);

                if (employee == null)
                {
                    return Json.Invalid("FranchiseId", "Choose a franchise and a location.");
                }

                if (c.Caller.User != null)
                {
                    c.Store.Link(c.Caller.User, employee.Id, "e");
                }

                return Json.Ok();
            });

            Api("GET", "franchises", "user", c => Json.Send(c.Store.Franchises.Select(f => new Franchise { Id = f.Id, Name = f.Name, CostCenters = f.CostCenters.Select(x => new CostCenter { Id = x.Id, Name = x.Name }).ToList() })));

            Api("GET", "employees/GetApplicationMain", null, c => Json.Send(new ApplicationMain { AndroidReleaseNumber = c.Store.ReleaseNumber, AppleIosReleaseNumber = c.Store.ReleaseNumber }));

            // Profile and account removal (both user types use the employees/ profile routes).
            Api("GET", "employees/GetProfile/{id}", "user", c =>
            {
                var employee = c.Store.Employee(c.Id()) ?? c.Employee;
                var customer = c.Store.Customer(c.Id()) ?? c.Customer;

                if (employee != null)
                {
                    return Json.Send(new ProfileResponse { UserId = employee.Id, FirstName = employee.FirstName, LastName = employee.LastName, Email = employee.Email, DayPhone = employee.DayPhone, EveningPhone = employee.EveningPhone, EmployeeNo = employee.Number, Status = employee.Status, Address1 = employee.Address1, Address2 = employee.Address2, City = employee.City, State = employee.State, ZipCode = employee.Zip, states = c.Store.States });
                }

                if (customer != null)
                {
                    return Json.Send(new ProfileResponse { UserId = customer.Id, FirstName = customer.Name, LastName = string.Empty, Email = customer.Email, DayPhone = customer.Phone, Status = customer.IsDisabled ? "Disabled" : "Active", Address1 = customer.Address1, Address2 = customer.Address2, City = customer.City, State = customer.State, ZipCode = customer.Zip, states = c.Store.States });
                }

                return Json.NotFound();
            });

            Api("POST", "employees/UpdateProfile", "user", c =>
            {
                var profile = c.Read<ProfileResponse>();
                var missing = new[] { ("Address1", profile?.Address1), ("City", profile?.City), ("State", profile?.State), ("ZipCode", profile?.ZipCode) }.FirstOrDefault(f => string.IsNullOrWhiteSpace(f.Item2));

                if (missing.Item1 != null)
                {
                    return Json.Invalid(missing.Item1, $"The {missing.Item1} field is required.");
                }

                if (!c.Store.States.Contains(profile.State))
                {
                    return Json.Invalid("State", "Choose a state from the list.");
                }

                Site site = c.Employee ?? (Site)c.Customer;

                if (site == null)
                {
                    return Json.NotFound();
                }

                if (site is EmployeeRecord employee)
                {
                    employee.FirstName = profile.FirstName ?? employee.FirstName;
                    employee.LastName = profile.LastName ?? employee.LastName;
                    employee.Email = profile.Email ?? employee.Email;
                    employee.DayPhone = profile.DayPhone;
                    employee.EveningPhone = profile.EveningPhone;
                }
                else if (site is CustomerRecord customer)
                {
                    customer.Email = profile.Email ?? customer.Email;
                    customer.Phone = profile.DayPhone;
                }

                site.Address1 = profile.Address1;
                site.Address2 = profile.Address2;
                site.City = profile.City;
                site.State = profile.State;
                site.Zip = profile.ZipCode;
                return Json.Ok();
            });

            Api("POST", "employees/SetEmpAccountStatus/{id}/{flag}", "user", c =>
            {
                var employee = c.Store.Employee(c.Id());

                if (employee == null || employee.Id != c.Me)
                {
                    return Json.NotFound();
                }

                employee.IsDisabled = true;
                return Json.Ok();
            });

            Api("POST", "customers/SetCustAccountStatus/{id}/{flag}", "user", c =>
            {
                var customer = c.Store.Customer(c.Id());

                if (customer == null || customer.Id != c.Me)
                {
                    return Json.NotFound();
                }

                customer.IsDisabled = true;
                return Json.Ok();
            });

            Api("GET", "employees/{id}/profile-image", "user", c =>
            {
                var employee = c.Store.Employee(c.Id());
                var allowed = employee != null && (employee.Id == c.Me || c.Store.Shifts.Any(s => s.EmployeeId == employee.Id && s.Order.CustomerId == c.Me));

                if (!allowed)
                {
                    return Json.NotFound();
                }

                return Json.Send(new ProfileImage { ImageDataUri = employee.Photo ?? "data:image/png;base64," + DefaultPhoto, IsDefault = employee.Photo == null });
            });

            // The employee's jobs, punches and driver trips.
            Api("GET", "employees/job-orders", "e", c =>
            {
                var (from, to) = Range(c);

                if (c.Employee != null && !string.IsNullOrEmpty(c.Query("DeviceToken")))
                {
                    c.Employee.DeviceToken = c.Query("DeviceToken");
                }

                if (Flag(c.Query("IsDriverorders")))
                {
                    return Page(c, c.Store.Legs(c.Me, from, to, Flag(c.Query("IsReturnHome"))));
                }

                return Page(c, c.Store.Shifts.Where(s => s.EmployeeId == c.Me && s.Status != "Canceled" && s.ShiftStart >= from && s.ShiftStart < to).Select(c.Store.Job));
            });

            Api("GET", "employees/job-orders/QueryDriver", "e", c =>
            {
                var (from, to) = Range(c);
                return Page(c, c.Store.Legs(c.Me, from, to, false));
            });

            Api("POST", "employees/job-orders/{id}/punch-in", "e", c =>
            {
                var s = MyJob(c);
                var now = Clock.Now;

                if (s == null)
                {
                    return Json.NotFound();
                }

                var refusal = Store.Confirmed(s) ? "The time for this job has already been confirmed."
                    : s.TimeIn != null ? "You have already punched in for this job."
                    : now > s.ShiftEnd ? "This shift has already ended."
                    : (s.ShiftStart - now).TotalHours >= 12 ? "It is too early to punch in for this shift."
                    : null;

                if (refusal != null)
                {
                    return Json.Text(refusal, 409);
                }

                s.TimeIn = now;
                return Json.Send(now);
            });

            Api("POST", "employees/job-orders/{id}/punch-out", "e", c =>
            {
                var s = MyJob(c);
                var now = Clock.Now;
                var breakText = c.Query("breakHours");
                double breakHours = 0;

                if (s == null)
                {
                    return Json.NotFound();
                }

                var refusal = Store.Confirmed(s) ? "The time for this job has already been confirmed."
                    : s.TimeIn == null ? "You have not punched in for this job."
                    : s.TimeOut != null ? "You have already punched out for this job."
                    : null;

                if (refusal != null)
                {
                    return Json.Text(refusal, 409);
                }

                if (breakText != null && (!Number(breakText, out breakHours) || breakHours < 0 || breakHours > (s.ShiftEnd - s.ShiftStart).TotalHours))
                {
                    return Json.Invalid("breakHours", "The break must be between 0 and the length of the shift.");
                }

                s.TimeOut = now;
                s.Break = breakHours;
                return Json.Send(now);
            });

            Api("POST", "employees/job-orders/{id}/driver-punch-in", "e", c => DriverPunch(c, true));

            Api("POST", "employees/job-orders/{id}/driver-punch-out", "e", c => DriverPunch(c, false));

            Api("GET", "employees/timeslips/late", "e", c => Json.Send(c.Store.Shifts.Where(s => s.EmployeeId == c.Me && Store.Late(s)).OrderBy(s => s.ShiftStart).Select(c.Store.Job).ToArray()));

            Api("POST", "employees/job-orders/available/{id}/{email}/ApproveJob", "e", c =>
            {
                var s = MyJob(c);

                if (s == null)
                {
                    return Json.NotFound();
                }

                s.IsApprove = true;
                return Json.Ok();
            });

            Api("GET", "employees/summary", "e", c =>
            {
                var jobs = c.Store.Shifts.Where(s => s.EmployeeId == c.Me && s.Status != "Canceled").OrderBy(s => s.ShiftStart).ToList();

                return Json.Send(new EmployeeSummary
                {
                    NextJob = jobs.Where(s => s.ShiftEnd >= Clock.Now).Select(c.Store.Job).FirstOrDefault(),
                    TodaysJobsCount = jobs.Count(s => s.ShiftStart.Date == Clock.Today),
                    UpcomingJobsCount = jobs.Count(s => s.ShiftStart.Date > Clock.Today),
                    OverdueTimeslipsCount = jobs.Count(Store.Late),
                    UnReadNotificationsCount = c.Store.Notifications.Count(n => n.EmployeeId == c.Me && !n.IsSeen)
                });
            });

            // Available jobs: open shifts the employee may request.
            Api("GET", "employees/job-orders/available", "e", c =>
            {
                var employee = c.Employee;
                var from = Date(c.Query("startDate")) ?? Clock.Today;
                var to = (Date(c.Query("endDate")) ?? from.AddDays(14)).AddDays(1);
                var after = Moment(c.Query("after"));
                var take = int.TryParse(c.Query("maxTake"), out var n) && n > 0 ? n : 25;
                var open = c.Store.Shifts
                    .Where(s => employee != null && employee.Active && c.Store.IsOpen(s) && s.ShiftStart >= from && s.ShiftStart < to && !c.Store.Overlaps(c.Me, s))
                    .ToList();
                var rows = open
                    .Where(s => c.Store.Qualified(employee, s) && (after == null || s.ShiftStart >= after))
                    .OrderBy(s => s.ShiftStart).ThenBy(s => s.Id)
                    .Take(take)
                    .Select(s => c.Store.Available(s, c.Me))
                    .ToArray();

                return Json.Send(new { JobOrders = rows, LastShiftStart = rows.LastOrDefault()?.ShiftStart, TotalTaken = rows.Length, TotalUnqualified = open.Count(s => !c.Store.Qualified(employee, s)) });
            });

            Api("POST", "employees/job-orders/available/{id}/request", "e", c =>
            {
                var s = c.Store.Shift(c.Id());
                var employee = c.Employee;

                if (s == null || employee == null)
                {
                    return Json.NotFound();
                }

                var refusal = !employee.Active ? "Your account is not active yet."
                    : !c.Store.IsOpen(s) ? "This job is no longer available."
                    : !c.Store.Qualified(employee, s) ? "You are not qualified for this position."
                    : c.Store.Overlaps(employee.Id, s) ? "This job overlaps one of your shifts."
                    : null;

                if (refusal != null)
                {
                    return Json.Invalid("id", refusal);
                }

                if (!s.Requests.Contains(employee.Id))
                {
                    s.Requests.Add(employee.Id);
                }

                return Json.Ok();
            });

            Api("POST", "employees/job-orders/available/{id}/unrequest", "e", c =>
            {
                var s = c.Store.Shift(c.Id());

                if (s == null)
                {
                    return Json.NotFound();
                }

                s.Requests.Remove(c.Me);
                return Json.Ok();
            });

            // Notifications (the app's path is singular) and leave.
            foreach (var path in new[] { "employee/Notifications", "employees/Notifications" })
            {
                Api("GET", path, "e", c =>
                {
                    var mine = c.Store.Notifications.Where(n => n.EmployeeId == c.Me).OrderByDescending(n => n.Created).ToList();
                    var name = c.Employee?.Name;
                    var list = mine.Select(n => new NotificationsViewModel { Id = n.Id, Subject = n.Subject, Body = n.Body, IsActive = true, IsSeen = n.IsSeen, Employee = name }).ToArray();

                    // There is no "mark seen" call: listing them is reading them.
                    mine.ForEach(n => n.IsSeen = true);
                    return Json.Send(new { Notification = list, Total = list.Length });
                });
            }

            Api("POST", "Leave/LeaveRequest/Create", "e", c =>
            {
                var leave = c.Read<LeaveRequestModel>();

                if (leave == null || leave.StartDate == default)
                {
                    return Json.Invalid("StartDate", "A start date is required.");
                }

                if (leave.EndDate.Date < leave.StartDate.Date)
                {
                    return Json.Invalid("EndDate", "The end date must be on or after the start date.");
                }

                leave.Id = Guid.NewGuid();
                leave.Fk_Employee = c.Me;
                leave.Employee = c.Employee?.Name;
                c.Store.Leaves.Add(leave);
                return Json.Send(new { res = true });
            });

            // Onboarding documents.
            Api("GET", "employees/GetApplicantDocuments", "e", c => Json.Send(c.Store.Documents.Select(d =>
            {
                var status = c.Store.Signature(c.Me, d.Id)?.Status ?? OnbordingDocumentStatus.Assigned;
                var done = status == OnbordingDocumentStatus.Submitted || status == OnbordingDocumentStatus.Accepted || status == OnbordingDocumentStatus.Completed;

                return new ApplicantDocuments
                {
                    Id = d.Id,
                    Name = d.Name,
                    Note = c.Store.Signature(c.Me, d.Id)?.Signature,
                    Is_Rejected = status == OnbordingDocumentStatus.Rejected,
                    Is_Submited = done,
                    Data = d.Data,
                    DataType = d.DataType,
                    UploadType = d.UploadType,
                    IsUploadRequired = d.IsUploadRequired,
                    imageSource = done ? "document_signed.png" : status == OnbordingDocumentStatus.Rejected ? "document_rejected.png" : "document_pending.png",
                    status = status
                };
            }).ToArray()));

            foreach (var method in new[] { "GET", "POST" })
            {
                Api(method, "employees/IsDocumentAlreadySigned", "e", c =>
                {
                    var id = c.Read<ApplicantDocuments>()?.Id;
                    var signature = c.Store.Signature(c.Me, id);
                    var status = signature?.Status ?? OnbordingDocumentStatus.Assigned;

                    return Json.Send(new
                    {
                        Result = status == OnbordingDocumentStatus.Submitted || status == OnbordingDocumentStatus.Accepted || status == OnbordingDocumentStatus.Completed,
                        response = new PackageAssignDocumentStatusResponse
                        {
                            EmployeeID = c.Me.ToString(),
                            PackageID = "onboarding",
                            DocumentID = id,
                            CreatedDate = signature?.CreatedDate ?? default,
                            Signature = signature?.Signature,
                            PackageAssignDetail = signature?.Detail,
                            Notes = signature?.Notes,
                            onbordingDocumentStatus = status
                        }
                    });
                });
            }

            Api("POST", "employees/SignAndSubmitDocument", "e", c =>
            {
                var document = c.Read<ApplicantDocuments>();

                if (c.Store.Document(document?.Id) == null)
                {
                    return Json.NotFound();
                }

                Sign(c.Store, c.Me, document.Id, document.Note, null, null);
                return Json.Send(new { Result = true });
            });

            Api("POST", "employees/SignAndSubmitDocumentGovernment", "e", c =>
            {
                var detail = c.Read<PackageAssignDetail>();

                if (c.Store.Document(detail?.DocumentID) == null)
                {
                    return Json.NotFound();
                }

                Sign(c.Store, c.Me, detail.DocumentID, detail.Signature, detail, null);
                return Json.Send(new { Result = true });
            });

            Api("GET", "employees/IsNewApplicantDocumentsAvailable", "e", c => Json.Send(new
            {
                Result = c.Store.Documents.Any(d =>
                {
                    var status = c.Store.Signature(c.Me, d.Id)?.Status ?? OnbordingDocumentStatus.Assigned;
                    return status == OnbordingDocumentStatus.Assigned || status == OnbordingDocumentStatus.Rejected;
                })
            }));

            // Notification hub: the device's push installation and its tags, keyed by DeviceId.
            Api("PUT", "notificationhub/installations", null, c =>
            {
                var registration = c.Read<PushNotificationRegistration>();

                if (!KeyFits(c))
                {
                    return Json.Text("Unauthorized", 401);
                }

                if (string.IsNullOrEmpty(registration?.DeviceId))
                {
                    return Json.Invalid("DeviceId", "The DeviceId field is required.");
                }

                var installation = Installation(c.Store, registration.DeviceId);
                installation.RegistrationId = registration.RegistrationId;
                installation.Platform = (int)registration.Platform;
                return Json.Ok();
            });

            Api("PUT", "notificationhub/installations/{deviceId}/tags", null, c =>
            {
                if (!KeyFits(c))
                {
                    return Json.Text("Unauthorized", 401);
                }

                Installation(c.Store, c.Route("deviceId")).Tags = c.Read<List<string>>() ?? new List<string>();
                return Json.Ok();
            });

            Api("GET", "notificationhub/installations", null, c => Json.Send(c.Store.Installations));

            CustomerEndpoints.Map(app, store);
        }

        // Helpers shared by the handlers above.

        private static ShiftRecord MyJob(Call c)
        {
            var s = c.Store.Shift(c.Id());
            return s != null && s.EmployeeId == c.Me && s.Status != "Canceled" ? s : null;
        }

        private static IResult DriverPunch(Call c, bool start)
        {
            var s = c.Store.Shift(c.Id());
            var isReturn = Flag(c.Query("IsReturn"));
            var now = Clock.Now;

            if (s == null || (isReturn ? s.ReturnDriverId : s.DriverId) != c.Me)
            {
                return Json.NotFound();
            }

            var started = isReturn ? s.ReturnIn : s.DriverIn;
            var ended = isReturn ? s.ReturnOut : s.DriverOut;
            var refusal = start && started != null ? "This trip has already started."
                : !start && started == null ? "This trip has not started yet."
                : !start && ended != null ? "This trip has already ended."
                : null;

            if (refusal != null)
            {
                return Json.Text(refusal, 409);
            }

            if (start && isReturn)
            {
                s.ReturnIn = now;
            }
            else if (start)
            {
                s.DriverIn = now;
            }
            else if (isReturn)
            {
                s.ReturnOut = now;
            }
            else
            {
                s.DriverOut = now;
            }

            return Json.Send(now);
        }

        /// <summary>
        /// Job rows sorted by shift start (orderTimeAscending), then skip/take; Total counts them all.
        /// </summary>
        private static IResult Page(Call c, IEnumerable<JobOrder> rows)
        {
            var ascending = c.Query("orderTimeAscending") == null || Flag(c.Query("orderTimeAscending"));
            var sorted = ascending ? rows.OrderBy(j => j.ShiftStart).ThenBy(j => j.IsReturn) : rows.OrderByDescending(j => j.ShiftStart).ThenBy(j => j.IsReturn);
            var all = sorted.ToList();
            var skip = int.TryParse(c.Query("skip"), out var s) ? s : 0;
            var take = int.TryParse(c.Query("take"), out var t) ? t : all.Count;

            return Json.Send(new { JobOrders = all.Skip(skip).Take(take).ToArray(), Total = all.Count });
        }

        /// <summary>
        /// [startDate, endDate) by shift start; an end on or before the start means that one day.
        /// </summary>
        private static (DateTime, DateTime) Range(Call c)
        {
            var from = Date(c.Query("startDate")) ?? DateTime.MinValue;
            var to = Date(c.Query("endDate")) ?? DateTime.MaxValue;
            return (from, to > from ? to : from.AddDays(1));
        }

        /// <summary>MM/dd/yyyy with any separator (the app formats with the culture's), else ISO.</summary>
        public static DateTime? Date(string text)
        {
            var m = Regex.Match(text ?? string.Empty, @"^\s*(\d{1,2})\D(\d{1,2})\D(\d{4})\s*$");

            try
            {
                return m.Success ? new DateTime(int.Parse(m.Groups[3].Value), int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value)) : Moment(text)?.Date;
            }
            catch (ArgumentOutOfRangeException)
            {
                return null;
            }
        }

        public static DateTime? Moment(string text)
        {
            if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var value))
            {
                return null;
            }

            return DateTime.SpecifyKind(value.Kind == DateTimeKind.Unspecified ? value : value.ToLocalTime(), DateTimeKind.Unspecified);
        }

        private static bool Number(string text, out double value) => double.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);

        private static bool Flag(string text) => bool.TryParse(text, out var value) && value;

        private static bool KeyFits(Call c) => c.Http.Request.Headers["X-Api-Key"].ToString() == "local-api-key";

        private static Installation Installation(Store store, string deviceId)
        {
            var installation = store.Installations.FirstOrDefault(i => i.DeviceId == deviceId);

            if (installation == null)
            {
                installation = new Installation { DeviceId = deviceId };
                store.Installations.Add(installation);
            }

            return installation;
        }

        private static CustomerRecord CustomerByNumber(Store store, string number)
        {
            return long.TryParse(number?.Trim(), out var n) ? store.Customers.FirstOrDefault(c => c.Number == n) : null;
        }

        /// <summary>Links the user of that email, or the one created with it later (sign-up may come first).</summary>
        private static bool LinkOrWait(Store store, string email, Guid id, string type, Action<string> wait)
        {
            var user = store.UserByEmail(email);

            if (user == null)
            {
                wait(email?.Trim());
                return true;
            }

            return store.Link(user, id, type);
        }

        /// <summary>
        /// Links the caller to the record found by number: 404 when none, 400 when the email is not the record's.
        /// </summary>
        private static IResult Enrol(Call c, Guid? id, string recordEmail, string givenEmail, string numberField, string type)
        {
            if (id == null)
            {
                return Json.NotFound();
            }

            if (!string.IsNullOrWhiteSpace(recordEmail) && !Store.SameEmail(recordEmail, givenEmail) && !Store.SameEmail(recordEmail, c.Caller.Email))
            {
                return Json.Invalid("EmailAddress", $"The email address does not match our records for this {(type == "c" ? "customer" : "employee")} number.");
            }

            var user = c.Caller.User ?? c.Store.UserByEmail(c.Caller.Email);

            if (user == null)
            {
                return Json.Invalid(numberField, "Sign in again before enrolling.");
            }

            return c.Store.Link(user, id.Value, type) ? null : Json.Invalid(numberField, "This number is enrolled already.");
        }

        private static EmployeeRecord NewApplicant(Store store, EmployeeApplication application)
        {
            var franchise = application == null ? null : store.Franchise(application.FranchiseId);

            if (franchise == null)
            {
                return null;
            }

            var employee = new EmployeeRecord
            {
                Id = Guid.NewGuid(),
                Number = store.NextEmployeeNumber(),
                FirstName = application.FirstName,
                MiddleName = application.MiddleName,
                LastName = application.LastName,
                Email = application.Email?.Trim(),
                DayPhone = application.Phone,
                Address1 = application.Address,
                City = application.City,
                State = application.State,
                Zip = application.ZipCode,
                FranchiseId = franchise.Id,
                CostCenterId = application.CostCenterId,
                Status = "Applicant",
                Active = false,
                Pending = true
            };

            store.Employees.Add(employee);
            return employee;
        }

        private static void Sign(Store store, Guid employeeId, string documentId, string signature, PackageAssignDetail detail, List<string> images)
        {
            var record = store.Signature(employeeId, documentId);

            if (record == null)
            {
                record = new SignatureRecord { EmployeeId = employeeId, DocumentId = documentId };
                store.Signatures.Add(record);
            }

            record.Status = OnbordingDocumentStatus.Submitted;
            record.Signature = signature;
            record.CreatedDate = Clock.Now;
            record.Detail = detail ?? record.Detail;
            record.Images = images ?? record.Images;
        }
    }
}
