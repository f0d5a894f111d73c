/*
 * Holds one job order, map pins and two flags fixed at construction: whether location permission
 * was granted and whether the driver app is in use. Pin, EmployeePin, IsMultipins and the
 * initially empty PinList are left for other code to fill.
 */
using System.Collections.Generic;
using ZalbeRio.Models;
using Xamarin.Forms.Maps;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// Detail of one assigned job order with the pins its map shows.
    /// </summary>
    public class JobOrderDetailsViewModel : BaseViewModel
    {
        public JobOrder JobOrder { get; private set; }
        public Pin Pin { get; set; }
        public Pin EmployeePin { get; set; }
        public List<MultiPinViewModel> PinList { get; } = new List<MultiPinViewModel>();
        public bool IsMultipins { get; set; }
        public bool HasLocationPermission { get; private set; }
        public bool HasDriverApp { get; private set; }

        public JobOrderDetailsViewModel(JobOrder jobOrder, bool hasLocationPermission, bool hasDriverApp) : base(null)
        {
            this.JobOrder = jobOrder;
            this.HasLocationPermission = hasLocationPermission;
            this.HasDriverApp = hasDriverApp;
        }
    }
}
