using System;

using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

using ZalbeRio.Pages.Base;
using ZalbeRio.ViewModels;

namespace ZalbeRio.Pages
{
    public abstract class LocationsPageXaml : ModelBoundContentPage<LocationsViewModel> { }

#if NETSTANDARD1_0 || NETSTANDARD2_0
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class LocationsPage : LocationsPageXaml
    {
        public LocationsPage()
        {
            InitializeComponent();

            BindingContext = new LocationsViewModel();

            double latitude = 42.297295;
            double longitude = -71.072019;

            LocationsMap.MoveToRegion(MapSpan.FromCenterAndRadius(
                new Position(latitude, longitude), Distance.FromMiles(1)));

            this.ToolbarItems.Add(new ToolbarItem("Call RenreFen", "phone_white.png", async () =>
            {
                await PhoneUtils.CallRenreFen();
            }));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Each appearance adds the pins again, so those of the last one go first.
            LocationsMap.Pins.Clear();
            Position position_1 = new Position(42.297311, -71.071970);
            Pin Pin = new Pin
            {
                Type = PinType.Place,
                Position = position_1,
                Label = "Training Headquarters",
                Address = "100 Example Ave, Sampletown, MA 00001"
            };

            LocationsMap.Pins.Add(Pin);

            Position position_2 = new Position(42.329855, -71.055141);
            Pin = new Pin
            {
                Type = PinType.Place,
                Position = position_2,
                Label = "Boston",
                Address = "200 Example Ave, Sampletown, MA 00002"
            };

            LocationsMap.Pins.Add(Pin);

            Position position_3 = new Position(42.260332, -71.803398);
            Pin = new Pin
            {
                Type = PinType.Place,
                Position = position_3,
                Label = "Worcester",
                Address = "300 Example Ave, Sampletown, MA 00003"
            };

            LocationsMap.Pins.Add(Pin);

            Position position_4 = new Position(41.764914, -71.390330);
            Pin = new Pin
            {
                Type = PinType.Place,
                Position = position_4,
                Label = "Providence",
                Address = "400 Example Ave, Sampletown, RI 00004"
            };

            LocationsMap.Pins.Add(Pin);

            Position position_5 = new Position(42.101397, -72.589847);
            Pin = new Pin
            {
                Type = PinType.Place,
                Position = position_5,
                Label = "Springfield",
                Address = "500 Example Ave, Sampletown, MA 00005 "
            };

            LocationsMap.Pins.Add(Pin);

            double latitude = 42.214798;
            double longitude = -71.750680;

            if (position_1 != new Position())
            {
                LocationsMap.MoveToRegion(MapSpan.FromCenterAndRadius(
                   new Position(latitude, longitude), Distance.FromMiles(60)));
            }
        }
    }
}
