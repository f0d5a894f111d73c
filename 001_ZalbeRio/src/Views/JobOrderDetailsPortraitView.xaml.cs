/*
 * Shows a job order's details in portrait with a map of its pins, taken from the
 * JobOrderDetailsViewModel passed to the constructor. The constructor fills the map with SetPin or
 * SetTwoPins, depending on whether the view model reports a driver app. The button handlers read
 * the same view model when clicked and hand coordinates to the device's maps app or to a Google
 * Maps URL for turn-by-turn routing.
 */
using ZalbeRio.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace ZalbeRio.Views
{
    public partial class JobOrderDetailsPortraitView : ContentView
    {
        ZalbeRio.Models.JobOrder jobOrder;
        /// <summary>
        /// Every handler reads its pins from this view model when clicked, not from the pins put on
        /// the map at construction.
        /// </summary>
        JobOrderDetailsViewModel jobOrderDetailModel;

        public JobOrderDetailsPortraitView(JobOrderDetailsViewModel viewModel)
        {
            jobOrder = viewModel.JobOrder;
            jobOrderDetailModel = viewModel;
            // InitializeComponent must run before CustomerMap is touched, because it creates that
            // map.
            InitializeComponent();
            BindingContext = viewModel;
            // Sets a starting one-mile region so the map has a view even when no pin is set;
            // SetPin and SetTwoPins replace it when the job pin has a non-default position.
            CustomerMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(42.297295, -71.072019), Distance.FromMiles(1.0)));
            // Without a driver app only the job pin is shown; with one, the employee pin and every
            // pin in PinList are added too.
            if (!viewModel.HasDriverApp)
            {
                SetPin(viewModel.Pin);
            }
            else
            {
                SetTwoPins(viewModel.Pin, viewModel.EmployeePin, viewModel.PinList);
            }
        }
        /// <summary>
        /// Clearing first leaves the map with exactly this one pin. A null pin leaves the map and
        /// region unchanged, and a pin at the default (0, 0) position is shown but does not
        /// recenter the map.
        /// </summary>
        public void SetPin(Pin pin)
        {
            if (pin != null)
            {
                Position mylocation = pin.Position;
                CustomerMap.Pins.Clear();
                CustomerMap.Pins.Add(pin);
                if (mylocation != default(Position))
                {
                    CustomerMap.MoveToRegion(MapSpan.FromCenterAndRadius(mylocation, Xamarin.Forms.Maps.Distance.FromMiles(1.0)));
                }
            }
        }

        /// <summary>
        /// Pins are added in this order: job pin, employee pin, then the list entries. The region
        /// centres on the job pin only, never on the employee pin, with the same null and
        /// default-position rules as SetPin.
        /// </summary>
        public void SetTwoPins(Pin pin, Pin employeePin, List<MultiPinViewModel> pinList)
        {
            if (pin != null)
            {
                Position mylocation = pin.Position;
                Position pickuplocation = employeePin.Position;
                CustomerMap.Pins.Clear();
                CustomerMap.Pins.Add(pin);
                CustomerMap.Pins.Add(employeePin);
                if (pinList.Count > 0)
                {
                    foreach (MultiPinViewModel p in pinList)
                    {
                        CustomerMap.Pins.Add(p.Pin);
                    }
                }
                if (mylocation != default(Position))
                {
                    CustomerMap.MoveToRegion(MapSpan.FromCenterAndRadius(mylocation, Xamarin.Forms.Maps.Distance.FromMiles(1.0)));
                }
            }
        }

        /// <summary>
        /// The button's CommandParameter picks the action: 1 navigates to the employee pin, 2 to
        /// the job pin, and 3 opens a route from the employee to the job. Any other value,
        /// including a null parameter (which converts to 0), does nothing.
        /// </summary>
        public async void getDirections(object sender, EventArgs e)
        {
            int parameterId = Convert.ToInt32(((Button)sender).CommandParameter);
            if(jobOrderDetailModel != null)
            {
                switch (parameterId)
                {
                    case 1:
                        if(jobOrderDetailModel.EmployeePin != null)
                        {
                            var driverpin = jobOrderDetailModel.EmployeePin;
                            // The Name appears as the destination label in the external maps app.
                            await Xamarin.Essentials.Map.OpenAsync(driverpin.Position.Latitude, driverpin.Position.Longitude, new MapLaunchOptions {  NavigationMode = NavigationMode.Driving , Name = "Pickup Locations" });
                        }
                        break;
                    case 2:
                        if (jobOrderDetailModel.Pin != null)
                        {
                            var locationpin = jobOrderDetailModel.Pin;
                            await Xamarin.Essentials.Map.OpenAsync(locationpin.Position.Latitude, locationpin.Position.Longitude, new MapLaunchOptions { NavigationMode = NavigationMode.Driving, Name = "DropOff Locations" });
                        }
                        break;
                    case 3:
                        // Both pins are needed here because the URL carries a start and a
                        // destination.
                        if(jobOrderDetailModel.EmployeePin != null && jobOrderDetailModel.Pin != null)
                        {
                            // saddr is the start and daddr the destination, so the route runs from
                            // the employee to the job location. InvariantCulture keeps a dot as the
                            // decimal separator, apart from the comma between the coordinates.
                            Launcher.OpenAsync("http://maps.google.com/?daddr=" + jobOrderDetailModel.Pin.Position.Latitude.ToString(CultureInfo.InvariantCulture) + "," + jobOrderDetailModel.Pin.Position.Longitude.ToString(CultureInfo.InvariantCulture)
                                + "&saddr=" + jobOrderDetailModel.EmployeePin.Position.Latitude.ToString(CultureInfo.InvariantCulture) + "," + jobOrderDetailModel.EmployeePin.Position.Longitude.ToString(CultureInfo.InvariantCulture));
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The CommandParameter must be a GUID string; anything else makes the Guid constructor
        /// throw before the lookup.
        /// </summary>
        public async void getPickupDirections(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            Guid commandParameterValue = new Guid(Convert.ToString(button.CommandParameter));
            if (jobOrderDetailModel != null)
            {
                // Type 1 marks a pickup entry. FirstOrDefault takes the first match, so with
                // duplicate ids later entries are ignored, and with no match nothing opens.
                MultiPinViewModel pickupPin = jobOrderDetailModel.PinList.Where(x => x.Id == commandParameterValue && x.type == 1).FirstOrDefault();
                if(pickupPin != null)
                {
                    Pin locationpin = pickupPin.Pin;
                    await Xamarin.Essentials.Map.OpenAsync(locationpin.Position.Latitude, locationpin.Position.Longitude, new MapLaunchOptions { NavigationMode = NavigationMode.Driving, Name = "Pickup Locations" });
                }
            }
        }

        /// <summary>
        /// Works like getPickupDirections but looks for a type 2 (drop-off) entry with the button's
        /// id.
        /// </summary>
        public async void getDropOffDirections(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            Guid commandParameterValue = new Guid(Convert.ToString(button.CommandParameter));
            if (jobOrderDetailModel != null)
            {
                MultiPinViewModel dropPin = jobOrderDetailModel.PinList.Where(x => x.Id == commandParameterValue && x.type == 2).FirstOrDefault();
                if (dropPin != null)
                {
                    Pin locationpin = dropPin.Pin;
                    await Xamarin.Essentials.Map.OpenAsync(locationpin.Position.Latitude, locationpin.Position.Longitude, new MapLaunchOptions { NavigationMode = NavigationMode.Driving, Name = "DropOff Locations" });
                }
            }
        }

        /// <summary>
        /// One id is shared by a pickup entry (type 1) and a drop-off entry (type 2) in PinList.
        /// Both must exist for the route to open.
        /// </summary>
        public async void getRouteDirections(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            Guid commandParameterValue = new Guid(Convert.ToString(button.CommandParameter));
            if(jobOrderDetailModel != null)
            {
                MultiPinViewModel pickupPin = jobOrderDetailModel.PinList.Where(x => x.Id == commandParameterValue && x.type == 1).FirstOrDefault();
                MultiPinViewModel dropPin = jobOrderDetailModel.PinList.Where(x => x.Id == commandParameterValue && x.type == 2).FirstOrDefault();
                if (pickupPin != null && dropPin != null)
                {
                    Pin pickup = pickupPin.Pin;
                    Pin dropoff = dropPin.Pin;
                    // The route starts at the pickup (saddr) and ends at the drop-off (daddr),
                    // with coordinates formatted in the invariant culture as in getDirections.
                    Launcher.OpenAsync("http://maps.google.com/?daddr=" + dropoff.Position.Latitude.ToString(CultureInfo.InvariantCulture) + "," + dropoff.Position.Longitude.ToString(CultureInfo.InvariantCulture)
                                + "&saddr=" + pickup.Position.Latitude.ToString(CultureInfo.InvariantCulture) + "," + pickup.Position.Longitude.ToString(CultureInfo.InvariantCulture));
                }
            }
        }
    }
}
