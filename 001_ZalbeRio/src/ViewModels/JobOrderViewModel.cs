/*
 * Carries one job order or driver trip leg for display. Most properties are plain auto-properties
 * with no change notification, so changing them after binding does not update the view. Only the
 * start and end times and the driver and return-leg punch flags and times notify. A combined trip
 * nests further instances of this same type in CombineOrderList.
 */
using System;
using System.Collections.Generic;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// One job order or driver trip leg as the dashboard and the upcoming trips list show it.
    /// The fields a punch changes raise PropertyChanged; the rest are set once from the server's
    /// row.
    /// </summary>
    public class JobOrderViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing fields for the twelve notifying properties at the end of the class.
        /// </summary>
        private DateTime startTime;
        private DateTime endTime;
        private bool punchedIn;
        private bool punchedOut;
        private bool driverPunchedIn;
        private bool driverPunchedOut;
        /// <summary>
        /// Nullable, so a leg whose punch time is not known can hold null instead of a default
        /// date.
        /// </summary>
        private DateTime? driverPuncInTime;
        private DateTime? driverPunchoutTime;
        private bool driverReturnPunchedIn;
        private bool driverReturnPunchedOut;
        private DateTime? driverReturnPuncInTime;
        private DateTime? driverReturnPunchoutTime;

        public Guid Id { get; set; }
        public string Idd { get; set; }
        public DateTime NeededOn { get; set; }
        public Guid Driver_id { get; set; }
        public bool IsDriverApp { get; set; }
        public string CustomerName { get; set; }
        public string CustomerAddress1 { get; set; }
        public string CustomerAddress2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        /// <summary>
        /// Built on every read from the three plain fields. For example, City Austin, State TX and
        /// Zip 78701 give "Austin, TX 78701". Null parts render as empty text, so all three null
        /// give a comma and a space.
        /// </summary>
        public string CityStateZip => $"{City}, {State} {Zip}";
        public DateTime ShiftStart { get; set; }
        public DateTime ShiftEnd { get; set; }
        public double Break { get; set; }
        public double BreakEntry { get; set; }
        public string Status { get; set; }
        public string Position { get; set; }
        public string EmployeeNotes { get; set; }
        public bool CanBeConfirmed { get; set; }
        public bool IsApproved { get; set; }

        /// <summary>
        /// Any status set by the customer's time confirmation counts as confirmed, as on JobOrder.
        /// </summary>
        public bool IsConfirmed => !string.IsNullOrWhiteSpace(Status) && Status != "Void";

        public string EmployeeAddress { get; set; }
        public string EmployeeName { get; set; }
        public string EmployeeCity { get; set; }
        public string EmployeeZip { get; set; }
        public string VehicleTo { get; set; }
        public string VehicleFrom { get; set; }
        public bool IsCombineOrder { get; set; }
        /// <summary>
        /// Set independently of CombineOrderList, so the count is not derived from the length of
        /// the list.
        /// </summary>
        public int CombineOrderCount { get; set; }
        /// <summary>
        /// Null until assigned, so readers must check it before enumerating.
        /// </summary>
        public List<JobOrderViewModel> CombineOrderList { get; set; }
        public bool IsReturn { get; set; }
        public string bgcolour { get; set; }
        public string EndText { get; set; }
        public string EndbuttonColour { get; set; }
        public string EndTextColour { get; set; }
        public bool IsAutoCombine { get; set; }
        public bool IsPickupAddress { get; set; }
        public string PickupAddress { get; set; }
        public Guid PickupAddressId { get; set; }
        public Guid? RetuenDriverId { get; set; }
        public string TripFrom { get; set; }
        public string TripTo { get; set; }
        public string DriverNotesfrom { get; set; }
        public string DriverNotesTo { get; set; }

        /// <summary>
        /// Each setter stores the value and raises PropertyChanged under its own name, even when
        /// the new value equals the old one. A view bound to a punch state therefore refreshes as
        /// soon as a punch sets it.
        /// </summary>
        public DateTime StartTime { get => startTime; set { startTime = value; OnPropertyChanged(); } }
        public DateTime EndTime { get => endTime; set { endTime = value; OnPropertyChanged(); } }
        public bool PunchedIn { get => punchedIn; set { punchedIn = value; OnPropertyChanged(); } }
        public bool PunchedOut { get => punchedOut; set { punchedOut = value; OnPropertyChanged(); } }
        public bool DriverPunchedIn { get => driverPunchedIn; set { driverPunchedIn = value; OnPropertyChanged(); } }
        public bool DriverPunchedOut { get => driverPunchedOut; set { driverPunchedOut = value; OnPropertyChanged(); } }
        public DateTime? DriverPuncInTime { get => driverPuncInTime; set { driverPuncInTime = value; OnPropertyChanged(); } }
        public DateTime? DriverPunchoutTime { get => driverPunchoutTime; set { driverPunchoutTime = value; OnPropertyChanged(); } }
        /// <summary>
        /// These four properties mirror the four driver punch properties above, for the return leg.
        /// </summary>
        public bool DriverReturnPunchedIn { get => driverReturnPunchedIn; set { driverReturnPunchedIn = value; OnPropertyChanged(); } }
        public bool DriverReturnPunchedOut { get => driverReturnPunchedOut; set { driverReturnPunchedOut = value; OnPropertyChanged(); } }
        public DateTime? DriverReturnPuncInTime { get => driverReturnPuncInTime; set { driverReturnPuncInTime = value; OnPropertyChanged(); } }
        public DateTime? DriverReturnPunchoutTime { get => driverReturnPunchoutTime; set { driverReturnPunchoutTime = value; OnPropertyChanged(); } }
    }
}
