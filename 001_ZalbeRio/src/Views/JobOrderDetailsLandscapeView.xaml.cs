/*
 * Shows a job order's locations on a map in landscape layout and opens outside navigation when
 * buttons are tapped. The constructor keeps the view model and binds the view to it. It then
 * centers the map on a fixed starting point and adds the view model's pins: only the main pin when
 * HasDriverApp is false, otherwise the main pin, the employee pin and every PinList entry. Each
 * click handler reads its button's CommandParameter, either a mode number or a Guid, finds the
 * matching pins in the view model and passes their coordinates to Xamarin.Essentials to open a
 * maps app or a maps URL.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZalbeRio.Models;
using ZalbeRio.Services;
using ZalbeRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Position = Xamarin.Forms.Maps.Position;
using Map = Xamarin.Forms.Maps.Map;

namespace ZalbeRio.Views
{
    public partial class JobOrderDetailsLandscapeView : ContentView
    {

        JobOrder jobOrder;
        /// <summary>
        /// Kept for the click handlers, which read Pin, EmployeePin and PinList at tap time rather
        /// than at construction.
        /// </summary>
        JobOrderDetailsViewModel jobOrderDetailModel;

        public JobOrderDetailsLandscapeView(JobOrderDetailsViewModel viewModel)
        {
            this.jobOrder = viewModel.JobOrder;
            this.jobOrderDetailModel = viewModel;
            // Creates the XAML elements, including CustomerMap, so it has to run before the map
            // calls below.
            InitializeComponent();

            BindingContext = viewModel;
                        
            // This fixed center with a one-mile radius is only a starting region; SetPin or
            // SetTwoPins moves the map again when the main pin has a non-default position.
            CustomerMap.MoveToRegion(MapSpan.FromCenterAndRadius(
                new Position(42.297295, -71.072019), Distance.FromMiles(1.0)));


            if (viewModel.HasDriverApp == false)
            {
                SetPin(viewModel.Pin);
            }
            else
            {

                SetTwoPins(viewModel.Pin, viewModel.EmployeePin, viewModel.PinList);
            }

        }

        /// <summary>
        /// Replaces every map pin with the given one and centers a one-mile region on it. A null
        /// pin leaves the map unchanged. A pin at the default Position is still shown, but the map
        /// is not moved to it.
        /// </summary>
        public void SetPin(Pin pin)
        {
            if (pin != null)
            {


                var currentPosition = pin.Position;

                CustomerMap.Pins.Clear();
                CustomerMap.Pins.Add(pin);

                if(currentPosition != default(Position))
                { 
                    this.CustomerMap.MoveToRegion(MapSpan.FromCenterAndRadius(currentPosition, Distance.FromMiles(1.0)));
                }

            }
        }

        /// <summary>
        /// Clears the map, then adds the main pin, the employee pin and each PinList entry's Pin,
        /// in that order. The whole method is skipped when pin is null.
        /// </summary>
        public void SetTwoPins(Pin pin, Pin employeePin, List<MultiPinViewModel> pinList)
        {
            if (pin != null)
            {


                var currentPosition = pin.Position;
                var currentPosition2 = employeePin.Position;


                CustomerMap.Pins.Clear();
                CustomerMap.Pins.Add(pin);
                CustomerMap.Pins.Add(employeePin);
                if (pinList.Count > 0)
                {
                    foreach (var p in pinList)
                    {
                        CustomerMap.Pins.Add(p.Pin);
                    }
                }

                if (currentPosition != default(Position))
                {
                    // Centers on the main pin, not the employee pin, with a five-mile radius
                    // instead of SetPin's one mile.
                    this.CustomerMap.MoveToRegion(MapSpan.FromCenterAndRadius(currentPosition, Distance.FromMiles(5.0)));
                }

            }
        }

        public async void getDirections(object sender, EventArgs e)
        {
            // Convert.ToInt32 also accepts a string parameter set in XAML, so "3" becomes 3. Mode
            // 1 gives walking navigation to EmployeePin, labelled as pickup. Mode 2 gives walking
            // navigation to Pin, labelled as drop-off. Mode 3 opens a route from EmployeePin to
            // Pin. Any other value, or a missing pin, does nothing.
            var mode = System.Convert.ToInt32 (((Button)sender).CommandParameter);
            if (jobOrderDetailModel != null)
            {
                switch (mode)
                {
                    case 1:

                        if (jobOrderDetailModel.EmployeePin != null)
                        {
                            //Pickup Locations
                            var p = jobOrderDetailModel.EmployeePin;
                            await Xamarin.Essentials.Map.OpenAsync(p.Position.Latitude, p.Position.Longitude, new Xamarin.Essentials.MapLaunchOptions { NavigationMode = Xamarin.Essentials.NavigationMode.Walking, Name = "Pickup Locations" });

                        }
                        break;

                    case 2:
                        if (jobOrderDetailModel.Pin != null)
                        {
                            //Drop Off Locations
                            var p = jobOrderDetailModel.Pin;
                            await Xamarin.Essentials.Map.OpenAsync(p.Position.Latitude, p.Position.Longitude, new Xamarin.Essentials.MapLaunchOptions { NavigationMode = Xamarin.Essentials.NavigationMode.Walking, Name = "DropOff Locations" });

                        }


                        break;
                    case 3:
                        if (jobOrderDetailModel.EmployeePin != null && jobOrderDetailModel.Pin != null)
                        {

                            // daddr takes the destination (Pin) and saddr the start (EmployeePin).
                            // InvariantCulture keeps a dot as the decimal point, so 42.5 never
                            // turns into 42,5 under a comma-decimal locale and breaks the
                            // coordinate pair.
                            Xamarin.Essentials.Launcher.OpenAsync("http://maps.google.com/?daddr=" + jobOrderDetailModel.Pin.Position.Latitude.ToString(CultureInfo.InvariantCulture) + "," + jobOrderDetailModel.Pin.Position.Longitude.ToString(CultureInfo.InvariantCulture) + "&saddr=" + jobOrderDetailModel.EmployeePin.Position.Latitude.ToString(CultureInfo.InvariantCulture) + "," + jobOrderDetailModel.EmployeePin.Position.Longitude.ToString(CultureInfo.InvariantCulture));
                        }
                        break;


                    default:
                        break;
                }

            }
        }

        public async void getPickupDirections(object sender, EventArgs e)
        {
            var button = ((Button)sender);
            // CommandParameter must hold text that parses as a Guid. The first PinList entry with
            // that Id and type 1 gets walking navigation, and if none matches nothing happens.
            var id = new Guid(Convert.ToString(button.CommandParameter));

            if (jobOrderDetailModel != null)
            {
                var pickup = jobOrderDetailModel.PinList.Where(x => x.Id == id && x.type == 1).FirstOrDefault();

                if (pickup != null)
                {
                    var p = pickup.Pin;
                    await Xamarin.Essentials.Map.OpenAsync(p.Position.Latitude, p.Position.Longitude, new Xamarin.Essentials.MapLaunchOptions { NavigationMode = Xamarin.Essentials.NavigationMode.Walking, Name = "Pickup Locations" });

                }
            }
        }

        public async void getDropOffDirections(object sender, EventArgs e)
        {
            var button = ((Button)sender);
            var id = new Guid(Convert.ToString(button.CommandParameter));

            if (jobOrderDetailModel != null)
            {
                // Same lookup as the pickup handler, but type 2 selects the drop-off entry.
                var dropOff = jobOrderDetailModel.PinList.Where(x => x.Id == id && x.type == 2).FirstOrDefault();

                if (dropOff != null)
                {
                    var p = dropOff.Pin;
                    await Xamarin.Essentials.Map.OpenAsync(p.Position.Latitude, p.Position.Longitude, new Xamarin.Essentials.MapLaunchOptions { NavigationMode = Xamarin.Essentials.NavigationMode.Walking, Name = "DropOff Locations" });
                }
            }
        }

        public async void getRouteDirections(object sender, EventArgs e)
        {
            var button = ((Button)sender);
            var id = new Guid(Convert.ToString(button.CommandParameter));

            if (jobOrderDetailModel != null)
            {
                // A pickup and its drop-off share one Id and differ only by type, 1 or 2. Both
                // must exist before the route URL is opened from the pickup to the drop-off.
                var pickup = jobOrderDetailModel.PinList.Where(x => x.Id == id && x.type == 1).FirstOrDefault();

                var dropOff = jobOrderDetailModel.PinList.Where(x => x.Id == id && x.type == 2).FirstOrDefault();

                if (pickup != null && dropOff != null)
                {
                    var p = pickup.Pin;
                    var d = dropOff.Pin;
                    Xamarin.Essentials.Launcher.OpenAsync("http://maps.google.com/?daddr=" + d.Position.Latitude.ToString(CultureInfo.InvariantCulture) + "," + d.Position.Longitude.ToString(CultureInfo.InvariantCulture) + "&saddr=" + p.Position.Latitude.ToString(CultureInfo.InvariantCulture) + "," + p.Position.Longitude.ToString(CultureInfo.InvariantCulture));
                }
            }
        }
    }

}
