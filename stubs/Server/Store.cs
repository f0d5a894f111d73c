// Part of the stand-in for the back end (the app's REST API and its database): the in-memory store,
// seeded from seed.json, shared with the sign-in, Graph and Twilio Verify stand-ins.
using System.Globalization;
using Newtonsoft.Json;
using ZalbeRio.Models;

namespace ZalbeRio.Server
{
    /// <summary>
    /// Naive local wall-clock times, the way the app reads them.
    /// </summary>
    public static class Clock
    {
        public static DateTime Now
        {
            get
            {
                var now = DateTime.Now;
                return new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Unspecified);
            }
        }

        public static DateTime Today => Now.Date;
    }

    public class UserRecord
    {
        public Guid Id;
        public string Email;
        public string Password;
        public string GivenName;
        public string FamilyName;
        public bool Enabled = true;
        public Guid? LinkId;
        public string Type;
    }

    public class FranchiseRecord
    {
        public Guid Id;
        public string Name;
        public string Phone;
        public List<CC> CostCenters = new List<CC>();
    }

    public class Site
    {
        public string Address1;
        public string Address2;
        public string City;
        public string State;
        public string Zip;
        public double? Latitude;
        public double? Longitude;

        public string FullAddress => $"{this.Address1} {this.Address2} {this.City} {this.State} {this.Zip}";
    }

    public class CustomerRecord : Site
    {
        public Guid Id;
        public long Number;
        public string Name;
        public string Email;
        public string Phone;
        public Guid FranchiseId;
        public bool IsDisabled;
        public string PendingEmail;
    }

    public class EmployeeRecord : Site
    {
        public Guid Id;
        public string Number;
        public string FirstName;
        public string MiddleName;
        public string LastName;
        public string Email;
        public string DayPhone;
        public string EveningPhone;
        public string Status = "Active";
        public bool Active = true;
        public bool Pending;
        public bool IsDisabled;
        public Guid FranchiseId;
        public Guid CostCenterId;
        public List<Guid> PositionIds = new List<Guid>();
        public string Photo;
        public string PendingEmail;
        public string DeviceToken;

        public string Name => $"{this.FirstName} {this.LastName}";
    }

    public class OrderRecord
    {
        public Guid Id;
        public long Number;
        public Guid CustomerId;
        public int Day;
        public DateTime OrderDate;
        public bool Canceled;
        public List<ShiftRecord> Shifts = new List<ShiftRecord>();
    }

    /// <summary>
    /// One worker slot on one day (a fulfilment). The employee sees it as a job order, the customer as an
    /// order item; open ones are the available jobs. Day/Start/End/In/Out are the seed's relative times.
    /// </summary>
    public class ShiftRecord
    {
        public Guid Id;
        public Guid PositionId;
        public string Status = "Open";
        public Guid? EmployeeId;
        public int Day;
        public string Start;
        public string End;
        public string In;
        public string Out;
        public DateTime ShiftStart;
        public DateTime ShiftEnd;
        public DateTime? TimeIn;
        public DateTime? TimeOut;
        public double? Break;
        public string TimeRecord;
        public string SubmitSource;
        public string Comments;
        public string CustomerNotes;
        public string EmployeeNotes;
        public bool Billed;
        public bool IsApprove;
        public Guid? DriverId;
        public Guid? ReturnDriverId;
        public string VehicleTo;
        public string VehicleFrom;
        public string DriverNotesTo;
        public string DriverNotesFrom;
        public DateTime? DriverIn;
        public DateTime? DriverOut;
        public DateTime? ReturnIn;
        public DateTime? ReturnOut;
        public List<Guid> Requests = new List<Guid>();

        [JsonIgnore]
        public OrderRecord Order;
    }

    public class NotificationRecord
    {
        public Guid Id;
        public Guid EmployeeId;
        public string Subject;
        public string Body;
        public bool IsSeen;
        public int Day;
        public DateTime Created;
    }

    public class DocumentRecord
    {
        public string Id;
        public string Name;
        public string Data;
        public string DataType;
        public UploadDocumentType? UploadType;
        public bool IsUploadRequired;
    }

    public class SignatureRecord
    {
        public Guid EmployeeId;
        public string DocumentId;
        public OnbordingDocumentStatus Status;
        public string Signature;
        public string Notes;
        public int Day;
        public DateTime CreatedDate;
        public PackageAssignDetail Detail;
        public List<string> Images = new List<string>();
    }

    public class Installation
    {
        public string DeviceId;
        public string RegistrationId;
        public int Platform;
        public List<string> Tags = new List<string>();
    }

    public class SmsText
    {
        [JsonProperty("to")]
        public string To;

        [JsonProperty("body")]
        public string Body;

        [JsonProperty("time")]
        public DateTime Time;
    }

    public class Verification
    {
        public string Sid;
        public string ServiceSid;
        public string To;
        public string Channel;
        public string Code;
        public string Status;
        public DateTime Created;
    }

    public class Store
    {
        public string ReleaseNumber = "1";
        public List<string> States = new List<string>();
        public List<FranchiseRecord> Franchises = new List<FranchiseRecord>();
        public List<Position> Positions = new List<Position>();
        public List<CustomerRecord> Customers = new List<CustomerRecord>();
        public List<EmployeeRecord> Employees = new List<EmployeeRecord>();
        public List<UserRecord> Users = new List<UserRecord>();
        public List<OrderRecord> Orders = new List<OrderRecord>();
        public List<NotificationRecord> Notifications = new List<NotificationRecord>();
        public List<DocumentRecord> Documents = new List<DocumentRecord>();
        public List<SignatureRecord> Signatures = new List<SignatureRecord>();
        public List<LeaveRequestModel> Leaves = new List<LeaveRequestModel>();
        public List<Installation> Installations = new List<Installation>();
        public List<SmsText> Texts = new List<SmsText>();
        public List<Verification> Verifications = new List<Verification>();

        public static Store Load(string path)
        {
            var store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
            var today = Clock.Today;

            foreach (var order in store.Orders)
            {
                order.OrderDate = today.AddDays(order.Day).AddHours(9);

                foreach (var shift in order.Shifts)
                {
                    var day = today.AddDays(shift.Day);
                    shift.Order = order;
                    shift.ShiftStart = At(day, shift.Start ?? "08:00", null);
                    shift.ShiftEnd = At(day, shift.End ?? "+8", shift.ShiftStart);
                    shift.TimeIn = shift.In == null ? null : At(day, shift.In, shift.ShiftStart);
                    shift.TimeOut = shift.Out == null ? null : At(day, shift.Out, shift.ShiftStart);
                    shift.TimeRecord ??= shift.SubmitSource;
                }
            }

            foreach (var notification in store.Notifications)
            {
                notification.Created = today.AddDays(notification.Day).AddHours(10);
            }

            foreach (var signature in store.Signatures)
            {
                signature.CreatedDate = today.AddDays(signature.Day).AddHours(11);
            }

            return store;
        }

        /// <summary>
        /// "HH:mm" on that day; "now" or "now-1.5" (hours from the present time of day, kept within that
        /// day); "+8" (hours after <paramref name="from"/>).
        /// </summary>
        private static DateTime At(DateTime day, string spec, DateTime? from)
        {
            if (spec.StartsWith("+"))
            {
                return from.Value.AddHours(Hours(spec.Substring(1)));
            }

            if (spec.StartsWith("now"))
            {
                var minutes = (int)(Clock.Now.TimeOfDay.TotalMinutes + Hours(spec.Substring(3)) * 60) / 5 * 5;
                return day.AddMinutes(Math.Min(Math.Max(minutes, 0), 23 * 60 + 30));
            }

            return day + TimeSpan.Parse(spec, CultureInfo.InvariantCulture);
        }

        private static double Hours(string text)
        {
            return text.Length == 0 ? 0 : double.Parse(text, CultureInfo.InvariantCulture);
        }

        public IEnumerable<ShiftRecord> Shifts => this.Orders.SelectMany(o => o.Shifts);

        public ShiftRecord Shift(Guid id) => this.Shifts.FirstOrDefault(s => s.Id == id);

        public EmployeeRecord Employee(Guid? id) => this.Employees.FirstOrDefault(e => e.Id == id);

        public CustomerRecord Customer(Guid? id) => this.Customers.FirstOrDefault(c => c.Id == id);

        public FranchiseRecord Franchise(Guid id) => this.Franchises.FirstOrDefault(f => f.Id == id);

        public DocumentRecord Document(string id) => this.Documents.FirstOrDefault(d => d.Id == id);

        public UserRecord User(Guid id) => this.Users.FirstOrDefault(u => u.Id == id);

        public UserRecord UserByEmail(string email) => this.Users.FirstOrDefault(u => SameEmail(u.Email, email));

        public string PositionTitle(Guid id) => this.Positions.FirstOrDefault(p => p.Id == id)?.Title;

        public SignatureRecord Signature(Guid employeeId, string documentId) => this.Signatures.FirstOrDefault(s => s.EmployeeId == employeeId && s.DocumentId == documentId);

        public static bool SameEmail(string a, string b)
        {
            return !string.IsNullOrWhiteSpace(a) && !string.IsNullOrWhiteSpace(b) && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Links a sign-in user to an employee or customer record, so the next id token carries its id and
        /// type. False when another user holds that record already.
        /// </summary>
        public bool Link(UserRecord user, Guid id, string type)
        {
            if (this.Users.Any(u => u.LinkId == id && u != user))
            {
                return false;
            }

            user.LinkId = id;
            user.Type = type;
            return true;
        }

        /// <summary>
        /// Links a user created after the sign-up call that named its email.
        /// </summary>
        public void LinkPending(UserRecord user)
        {
            var customer = this.Customers.FirstOrDefault(c => SameEmail(c.PendingEmail, user.Email));
            var employee = this.Employees.FirstOrDefault(e => SameEmail(e.PendingEmail, user.Email));

            if (customer != null)
            {
                customer.PendingEmail = null;
                this.Link(user, customer.Id, "c");
            }
            else if (employee != null)
            {
                employee.PendingEmail = null;
                this.Link(user, employee.Id, "e");
            }
        }

        public long NextOrderNumber() => this.Orders.Count == 0 ? 5001 : this.Orders.Max(o => o.Number) + 1;

        public string NextEmployeeNumber() => (this.Employees.Select(e => long.TryParse(e.Number, out var n) ? n : 0).DefaultIfEmpty(100100).Max() + 1).ToString();

        // The rules the app's screens read.

        public static bool Confirmed(ShiftRecord s) => !string.IsNullOrWhiteSpace(s.SubmitSource) || !string.IsNullOrWhiteSpace(s.TimeRecord);

        public static bool IsVoid(ShiftRecord s) => string.Equals(s.SubmitSource, "Void", StringComparison.OrdinalIgnoreCase);

        /// <summary>An employee's time slip still outstanding: shift over, not punched out, not confirmed.</summary>
        public static bool Late(ShiftRecord s) => s.Status == "Filled" && s.ShiftEnd < Clock.Now && s.TimeOut == null && !Confirmed(s) && !s.Billed;

        /// <summary>A customer's time confirmation overdue: filled, shift over, not confirmed.</summary>
        public static bool Overdue(ShiftRecord s) => s.Status == "Filled" && s.EmployeeId != null && s.ShiftEnd < Clock.Now && !Confirmed(s) && !s.Billed;

        public static bool CanBeConfirmed(ShiftRecord s) => s.Status == "Filled" && s.ShiftStart <= Clock.Now && !s.Billed;

        public bool IsOpen(ShiftRecord s) => s.Status == "Open" && s.EmployeeId == null && !s.Order.Canceled && s.ShiftStart > Clock.Now;

        public bool Overlaps(Guid employeeId, ShiftRecord s) => this.Shifts.Any(m => m.EmployeeId == employeeId && m.Status != "Canceled" && m.ShiftStart < s.ShiftEnd && s.ShiftStart < m.ShiftEnd);

        public bool Qualified(EmployeeRecord e, ShiftRecord s) => e.PositionIds.Count == 0 || e.PositionIds.Contains(s.PositionId);

        public string OrderStatus(OrderRecord o)
        {
            var live = o.Shifts.Where(s => s.Status != "Canceled").ToList();

            if (o.Canceled)
            {
                return "Canceled";
            }

            return live.Count > 0 && live.All(s => s.Status == "Filled") ? "Filled" : "Open";
        }

        // The app's models built from the records.

        public OrderHeader Header(OrderRecord o)
        {
            var dates = o.Shifts.Select(s => s.ShiftStart.Date).DefaultIfEmpty(o.OrderDate.Date).ToList();

            return new OrderHeader
            {
                OrderId = o.Id,
                OrderNo = o.Number,
                Status = this.OrderStatus(o),
                StartDate = dates.Min(),
                EndDate = dates.Max(),
                OrderDate = o.OrderDate,
                CustomerId = o.CustomerId,
                TimeConfirmationsOverdue = o.Shifts.Any(Overdue)
            };
        }

        public OrderItemSummary Item(ShiftRecord s)
        {
            return new OrderItemSummary
            {
                OrderId = s.Order.Id,
                OrderNo = s.Order.Number,
                Id = s.Id,
                Position = this.PositionTitle(s.PositionId),
                Employee = this.Employee(s.EmployeeId)?.Name,
                Filled = s.Status == "Filled",
                Status = s.Status,
                ShiftStart = s.ShiftStart,
                ShiftEnd = s.ShiftEnd,
                SubmitSource = s.SubmitSource,
                Billed = s.Billed,
                CanBeConfirmed = CanBeConfirmed(s)
            };
        }

        public OrderFullfillment Fulfilment(ShiftRecord s)
        {
            return new OrderFullfillment
            {
                Id = s.Id,
                ShiftStart = s.ShiftStart,
                ShiftEnd = s.ShiftEnd,
                Position = this.PositionTitle(s.PositionId),
                PositionId = s.PositionId,
                Status = s.Status,
                EmployeeId = s.EmployeeId,
                Employee = this.Employee(s.EmployeeId)?.Name,
                TimeIn = s.TimeIn,
                TimeOut = s.TimeOut,
                TimeRecord = s.TimeRecord,
                OrderId = s.Order.Id,
                BreakDuration = s.Break,
                Comments = s.Comments,
                CustomerNotes = s.CustomerNotes,
                EmployeeNotes = s.EmployeeNotes,
                SubmitSource = s.SubmitSource,
                OrderNo = s.Order.Number
            };
        }

        public AvailableJobOrder Available(ShiftRecord s, Guid employeeId)
        {
            var site = this.Customer(s.Order.CustomerId) ?? new CustomerRecord();

            return new AvailableJobOrder
            {
                Id = s.Id,
                NeededOn = s.ShiftStart.Date,
                CustomerName = site.Name,
                CustomerAddress1 = site.Address1,
                CustomerAddress2 = site.Address2,
                City = site.City,
                State = site.State,
                Zip = site.Zip,
                ShiftStart = s.ShiftStart,
                ShiftEnd = s.ShiftEnd,
                Position = this.PositionTitle(s.PositionId),
                Description = s.CustomerNotes,
                EmployeeNotes = s.EmployeeNotes,
                Requested = s.Requests.Contains(employeeId)
            };
        }

        public JobOrder Job(ShiftRecord s)
        {
            var site = this.Customer(s.Order.CustomerId) ?? new CustomerRecord();
            var worker = this.Employee(s.EmployeeId) ?? new EmployeeRecord();

            return new JobOrder
            {
                Id = s.Id,
                Idd = s.Id.ToString(),
                Driver_id = s.DriverId,
                Driver_idd = s.DriverId?.ToString(),
                RetuenDriverId = s.ReturnDriverId,
                NeededOn = s.ShiftStart.Date,
                CustomerName = site.Name,
                CustomerAddress1 = site.Address1,
                CustomerAddress2 = site.Address2,
                City = site.City,
                State = site.State,
                Zip = site.Zip,
                ShiftStart = s.ShiftStart,
                ShiftEnd = s.ShiftEnd,
                StartTime = s.TimeIn ?? s.ShiftStart,
                EndTime = s.TimeOut ?? s.ShiftEnd,
                Break = s.Break,
                Status = string.IsNullOrWhiteSpace(s.SubmitSource) ? null : s.SubmitSource,
                Position = this.PositionTitle(s.PositionId),
                EmployeeNotes = s.EmployeeNotes,
                Billed = s.Billed,
                CanBeConfirmed = CanBeConfirmed(s),
                PunchedIn = s.TimeIn != null,
                PunchedOut = s.TimeOut != null,
                DriverPunchedIn = s.DriverIn != null,
                DriverPunchedOut = s.DriverOut != null,
                DriverPuncInTime = s.DriverIn,
                DriverPuncOutTime = s.DriverOut,
                DriverReturnPunchedIn = s.ReturnIn != null,
                DriverReturnPunchedOut = s.ReturnOut != null,
                DriverReturnPuncInTime = s.ReturnIn,
                DriverReturnPuncOutTime = s.ReturnOut,
                EmployeeName = worker.Name,
                EmployeeAddress = worker.Address1,
                EmployeeCity = worker.City,
                EmployeeState = worker.State,
                EmployeeZip = worker.Zip,
                IsApprove = s.IsApprove,
                VehicleTo = s.VehicleTo,
                VehicleFrom = s.VehicleFrom,
                DriverNotesTo = s.DriverNotesTo,
                DriverNotesFrom = s.DriverNotesFrom,
                CombineItemList = new List<JobOrder>(),
                Addresses = new List<JobOrderAddress>
                {
                    new JobOrderAddress
                    {
                        Address1 = site.Address1,
                        Address2 = site.Address2,
                        City = site.City,
                        State = site.State,
                        ZipCode = site.Zip,
                        Latitude = site.Latitude,
                        Longitude = site.Longitude,
                        IsPrimary = true
                    }
                }
            };
        }

        /// <summary>
        /// A driver's leg: taking the worker from home to the site (outbound) or back (return). The pickup
        /// address is the worker's own stop on both legs (the app makes it the return's drop-off).
        /// </summary>
        public JobOrder Leg(ShiftRecord s, bool isReturn)
        {
            var job = this.Job(s);
            var home = $"{job.EmployeeAddress}, {job.EmployeeCity}, {job.EmployeeState} {job.EmployeeZip}";
            var site = $"{job.CustomerAddress1}, {job.City}, {job.State} {job.Zip}";

            job.IsReturn = isReturn;
            job.IsPickupAddress = true;
            job.IsPickorReturn = isReturn;
            job.PickupAddress = home;
            job.DropoffAddress = isReturn ? home : site;
            job.TripFrom = isReturn ? job.CustomerName : job.EmployeeName;
            job.TripTo = isReturn ? job.EmployeeName : job.CustomerName;
            return job;
        }

        public IEnumerable<JobOrder> Legs(Guid driverId, DateTime from, DateTime to, bool returnsOnly)
        {
            foreach (var s in this.Shifts.Where(s => s.Status != "Canceled" && s.ShiftStart >= from && s.ShiftStart < to))
            {
                if (!returnsOnly && s.DriverId == driverId)
                {
                    yield return this.Leg(s, false);
                }

                if (s.ReturnDriverId == driverId)
                {
                    yield return this.Leg(s, true);
                }
            }
        }

        public EmployeeSelf Self(EmployeeRecord e)
        {
            return new EmployeeSelf
            {
                Active = e.Active,
                Pending = e.Pending,
                Status = e.Status,
                IsDisabled = e.IsDisabled,
                FranchiseId = e.FranchiseId.ToString(),
                FranchiseNumber = this.Franchise(e.FranchiseId)?.Phone,
                EmployeeNumber = e.Number
            };
        }

        public IEnumerable<Site> Sites => this.Customers.Cast<Site>().Concat(this.Employees);
    }
}
