/*
 * Shows one job order with a map. The constructor rewrites pickup and return addresses on the
 * order and its combined items, builds the view model, and fills the page with a landscape or
 * portrait view chosen from the device orientation. Each appearance geocodes the customer and
 * employee addresses on a background task, retrying without the first word when nothing is found,
 * then builds pins on the UI context. Single orders get a customer and an employee pin on the view
 * model and the current view; combined orders also refill the view model's pin list with two
 * entries per item. A static helper checks and requests location permission.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Threading.Tasks;
using ZalbeRio.Abstractions;
using ZalbeRio.Models;
using ZalbeRio.ViewModels;
using ZalbeRio.Views;
using ZalbeRio.Pages.Base;
using ZalbeRio.Localization;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Xamarin.Forms.Maps;
using Position = Xamarin.Forms.Maps.Position;
using System.Collections.Generic;
using System.Linq;

namespace ZalbeRio.Pages
{
    public abstract class JobOrderDetailsPageXaml : ModelBoundContentPage<JobOrderDetailsViewModel>
    {
        protected JobOrderDetailsPageXaml()
        {
        }
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobOrderDetailsPage : JobOrderDetailsPageXaml
    {
        /// <summary>
        /// Order read again in OnAppearing; the constructor rewrites its address fields in place
        /// before anything else reads them.
        /// </summary>
        JobOrder jobOrder = null;

        /// <summary>
        /// The views built in SetToLandscapeView and SetToPortraitView receive this instance.
        /// </summary>
        private JobOrderDetailsViewModel viewModel;
        /// <summary>
        /// Orientation of the view last built; SetView rebuilds the content only when the service
        /// reports a different value.
        /// </summary>
        private DeviceOrientations orientation;

        private readonly IDeviceOrientationService deviceOrientationService;

        /// <summary>
        /// Steps run in a fixed order: addresses are rewritten first so the view model is built
        /// from the final values, and InitializeComponent runs before BindingContext and the first
        /// SetView replace the page content.
        /// </summary>
        public JobOrderDetailsPage(JobOrder jobOrder, bool hasLocationPermission, bool hasDriverApp = false)
        {
            this.jobOrder = jobOrder;

            // Pickup orders use the pickup address as the employee address, so later code reading
            // EmployeeAddress gets the pickup point.
            if (this.jobOrder.IsPickupAddress)
            {
                this.jobOrder.EmployeeAddress = this.jobOrder.PickupAddress;
                this.jobOrder.IsPickorReturn = true;
            }

            if (this.jobOrder.IsReturn)
            {
                // DropoffAddress must be built before EmployeeAddress is overwritten; for example
                // EmployeeAddress "5 Oak Rd" and ECityStateZip "Town" give DropoffAddress "5 Oak
                // Rd Town", then EmployeeAddress becomes the customer's first line and city line.
                this.jobOrder.DropoffAddress = jobOrder.EmployeeAddress + " " + jobOrder.ECityStateZip;
                this.jobOrder.EmployeeAddress = this.jobOrder.CustomerAddress1 + " " + this.jobOrder.CityStateZip;
                this.jobOrder.IsPickorReturn = true;
            }

            // Combined items get the same pickup and return rewrite, item by item; a null list is
            // skipped.
            if (this.jobOrder.CombineItemList != null)
            {
                foreach (var item in this.jobOrder.CombineItemList)
                {
                    if (item.IsPickupAddress)
                    {
                        item.EmployeeAddress = item.PickupAddress;
                        item.IsPickorReturn = true;
                    }

                    if (item.IsReturn)
                    {
                        item.DropoffAddress = item.EmployeeAddress + " " + item.ECityStateZip;
                        item.EmployeeAddress = item.CustomerAddress1 + " " + item.CityStateZip;
                        item.IsPickorReturn = true;
                    }
                }
            }


            deviceOrientationService = App.Current.Services.Native.DeviceOrientationService;

            InitializeComponent();

            viewModel = new JobOrderDetailsViewModel(this.jobOrder, hasLocationPermission, hasDriverApp);
            BindingContext = viewModel;

            // Subscribed before the first SetView, so each later resize rechecks the orientation.
            SizeChanged += this.JobOrderDetailsPage_SizeChanged;
            this.SetView();
            ToolbarItems.Add(new ToolbarItem("Call RenreFen", "phone_white.png", async () =>
            {
                await PhoneUtils.CallRenreFen();
            }));
        }

        /// <summary>
        /// Returns true only when location permission ends up granted: Disabled returns false at
        /// once, any other non-granted status shows an optional rationale alert and then requests
        /// permission, and any exception also yields false.
        /// </summary>
        public static async Task<bool> CheckPermissionsAsync()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                if (status == PermissionStatus.Disabled)
                {
                    return false;
                }

                if (status != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                    {
                        await Application.Current.MainPage.DisplayAlert("Location Optionally Required",
                            "In order to view directions to the job site, permission to use your phone's location is needed.",
                            TextResources.OK);
                    }
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Location });

                    //Best practice to always check that the key exists
                    if (results.TryGetValue(Permission.Location, out PermissionStatus newStatus))
                    {
                        status = newStatus;
                    }
                }


                return status == PermissionStatus.Granted;

            }
            catch (Exception)
            {
                return false;
            }
        }

        void JobOrderDetailsPage_SizeChanged(object sender, EventArgs e) => SetView();

        /// <summary>
        /// Compares the service's orientation with the cached one and swaps in a new view only on a
        /// change, so resizes within one orientation keep the current view.
        /// </summary>
        void SetView()
        {
            var newOrientation = deviceOrientationService.Orientation;
            if (orientation != newOrientation)
            {
                if (deviceOrientationService.Orientation == DeviceOrientations.Landscape)
                {
                    this.SetToLandscapeView();
                }
                else
                {
                    this.SetToPortraitView();
                }
            }
        }

        void SetToLandscapeView()
        {
            orientation = DeviceOrientations.Landscape;
            // Each switch builds a new view around the same shared view model instance.
            this.Content = new JobOrderDetailsLandscapeView(viewModel);
        }
        void SetToPortraitView()
        {
            orientation = DeviceOrientations.Portrait;
            this.Content = new JobOrderDetailsPortraitView(viewModel);
        }

        /// <summary>
        /// Runs on every appearance, so geocoding and pin building repeat each time the page is
        /// shown; the lookups run on background tasks and the continuations return to the UI
        /// context captured here.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            Geocoder geoCoder = new Geocoder();

            // Default pair: the customer's full address against the employee's address plus city
            // line.
            string address = jobOrder.CustomerAddress1 + " " + jobOrder.CustomerAddress2 + " " + jobOrder.CityStateZip;
            var employeAddress = jobOrder.EmployeeAddress + " " + jobOrder.ECityStateZip;
            if (jobOrder.IsPickupAddress)
            {
                // Pickup orders geocode the pickup address alone, with an empty string when it is
                // null.
                employeAddress = jobOrder.PickupAddress ?? "";
                jobOrder.IsPickorReturn = true;
            }

            if (jobOrder.IsReturn)
            {
                // For returns the customer pin points at DropoffAddress, which the constructor
                // built from the employee's original address, and the employee pin points at the
                // customer's first line and city line.
                address = jobOrder.DropoffAddress;
                employeAddress = jobOrder.CustomerAddress1 + " " + jobOrder.CityStateZip;
                jobOrder.IsPickorReturn = true;
            }

            // Combined orders also get one employee entry and one customer entry per item in
            // PinList.
            if (jobOrder.IsCombineOrder)
            {
                // Each appearance geocodes again, so the pins of the last one go first.
                viewModel.PinList.Clear();
                foreach (var item in jobOrder.CombineItemList)
                {
                    if (item.IsPickupAddress)
                    {
                        item.EmployeeAddress = item.PickupAddress;
                        item.IsPickorReturn = true;
                    }
                    if (item.IsReturn)
                    {
                        item.IsPickorReturn = true;
                    }

                    // One flag covers both lookups of this item, so a retry on either marks both
                    // pins approximate.
                    bool approx = false;

                    string CustomerAddress = item.CustomerAddress1 + " " + item.CustomerAddress2 + " " + item.CityStateZip;
                    var EAddress = item.EmployeeAddress + " " + item.ECityStateZip;

                    if (item.IsPickupAddress)
                    {
                        EAddress = item.PickupAddress ?? "";
                    }

                    if (item.IsReturn)
                    {
                        CustomerAddress = item.DropoffAddress;
                        EAddress = item.CustomerAddress1 + " " + item.CityStateZip;
                    }

                    // Written inside the background task and read in its continuation, which runs
                    // only after the task completes.
                    Position itemposition = new Position();
                    Position itememployeePosition = new Position();
                    Task.Run(async () =>
                    {
                        IEnumerable<Position> itempositions = await geoCoder.GetPositionsForAddressAsync(CustomerAddress);
                        IEnumerable<Position> EmployeePositions = await geoCoder.GetPositionsForAddressAsync(EAddress);
                        itemposition = itempositions.FirstOrDefault();
                        itememployeePosition = EmployeePositions.FirstOrDefault();

                        // FirstOrDefault yields the default Position when the geocoder finds
                        // nothing, so equality with new Position() means no match; the retry drops
                        // the first word, e.g. "12 Main St Town" becomes "Main St Town", and a
                        // string with no space stays whole since IndexOf gives -1.
                        if (itemposition == new Position())
                        {
                            CustomerAddress = CustomerAddress.Substring(CustomerAddress.IndexOf(' ') + 1).Trim();
                            itempositions = await geoCoder.GetPositionsForAddressAsync(CustomerAddress);
                            itemposition = itempositions.FirstOrDefault();
                            approx = true;
                        }

                        if (itememployeePosition == new Position())
                        {
                            EAddress = EAddress.Substring(EAddress.IndexOf(' ') + 1).Trim();
                            EmployeePositions = await geoCoder.GetPositionsForAddressAsync(EAddress);
                            itememployeePosition = EmployeePositions.FirstOrDefault();
                            approx = true;
                        }
                    }).ContinueWith(task =>
                    {
                        // A failed lookup gives no position, so the item gets no pins.
                        if (task.IsFaulted)
                        {
                            return;
                        }

                        Pin pin = new Pin
                        {
                            Type = PinType.SavedPin,
                            Position = itemposition,
                            Label = item.CustomerName,
                            Address = approx ? "[APPROXIMATE] " + CustomerAddress : CustomerAddress
                        };

                        Pin ePin = new Pin
                        {
                            Type = PinType.SavedPin,
                            Position = itememployeePosition,
                            Label = item.EmployeeName,
                            Address = approx ? "[APPROXIMATE] " + EAddress : EAddress
                        };

                        // Both entries share the item's Id; type 1 marks the employee pin and type
                        // 2 the customer pin, and entries arrive in the order the item lookups
                        // finish, not in list order.
                        viewModel.PinList.Add(new MultiPinViewModel { Id = item.Id, Name = "Employee-" + item.EmployeeName, Pin = ePin, type = 1 });
                        viewModel.PinList.Add(new MultiPinViewModel { Id = item.Id, Name = "Customer-" + item.CustomerName, Pin = pin, type = 2 });
                        viewModel.IsMultipins = true;
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }

            Position position = new Position();
            Position employeePosition = new Position();
            bool approximate = false;

            Task.Run(async () =>
            {
                IEnumerable<Position> positions = await geoCoder.GetPositionsForAddressAsync(address);
                IEnumerable<Position> EmployeePositions = await geoCoder.GetPositionsForAddressAsync(employeAddress);
                position = positions.FirstOrDefault();
                employeePosition = EmployeePositions.FirstOrDefault();

                // Same retry as for items: drop the first word and take the first result, marking
                // both pins approximate.
                if (position == new Position())
                {
                    address = address.Substring(address.IndexOf(' ') + 1).Trim();
                    positions = await geoCoder.GetPositionsForAddressAsync(address);
                    position = positions.FirstOrDefault();
                    approximate = true;
                }

                if (employeePosition == new Position())
                {
                    employeAddress = employeAddress.Substring(employeAddress.IndexOf(' ') + 1).Trim();
                    EmployeePositions = await geoCoder.GetPositionsForAddressAsync(employeAddress);
                    employeePosition = EmployeePositions.FirstOrDefault();
                    approximate = true;
                }
            }).ContinueWith(task =>
            {
                // A failed lookup gives no position, so no pins are set.
                if (task.IsFaulted)
                {
                    return;
                }

                Pin pin = new Pin
                {
                    Type = PinType.SavedPin,
                    Position = position,
                    Label = jobOrder.CustomerName,
                    Address = approximate ? "[APPROXIMATE] " + address : address
                };

                Pin ePin = new Pin
                {
                    Type = PinType.SavedPin,
                    Position = employeePosition,
                    Label = jobOrder.EmployeeName,
                    Address = approximate ? "[APPROXIMATE] " + employeAddress : employeAddress
                };

                // Pins are stored on the view model before being pushed to the current view.
                viewModel.Pin = pin;
                viewModel.EmployeePin = ePin;
                // Content is read when the lookup finishes, so the pins go to whichever view is
                // showing then, even after a rotation during the lookup.
                var landscapeView = Content as JobOrderDetailsLandscapeView;
                if (landscapeView != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Without the driver app only the customer pin is set; with it, both pins
                        // and the shared PinList go to the view, and that list may still be
                        // filling as item lookups complete.
                        if (!viewModel.HasDriverApp)
                        {
                            landscapeView.SetPin(pin);
                        }
                        else
                        {
                            landscapeView.SetTwoPins(pin, ePin, viewModel.PinList);
                        }
                    });
                }
                else
                {
                    // This continuation already runs on the captured UI context, so the portrait
                    // view is updated directly.
                    var portraitView = Content as JobOrderDetailsPortraitView;
                    if (portraitView != null)
                    {
                        if (!viewModel.HasDriverApp)
                        {
                            portraitView.SetPin(pin);
                        }
                        else
                        {
                            portraitView.SetTwoPins(pin, ePin, viewModel.PinList);
                        }
                    }

                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
