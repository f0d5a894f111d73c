/*
 * Shows an available job order's details in landscape, bound to the given view model, with a map
 * of the customer location. The constructor centres the map on a fixed one-mile region, then
 * places the view model's pin. SetPin can be called again later to replace that pin.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Plugin.Connectivity;
using ZalbeRio.ViewModels;
using ZalbeRio.Views;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms.Maps;
using Position = Xamarin.Forms.Maps.Position;
using ZalbeRio.Models;

namespace ZalbeRio.Views
{
    public partial class AvailableJobOrderDetailsLandscapeView : ContentView
    {
        private AvailableJobOrder jobOrder;
        private AvailableJobOrderDetailsViewModel viewModel;

        public AvailableJobOrderDetailsLandscapeView (AvailableJobOrderDetailsViewModel viewModel)
		{
            this.viewModel = viewModel;

            jobOrder = viewModel.JobOrder;

            // Must run before the map calls below, because CustomerMap is only assigned here.
            InitializeComponent ();

            this.BindingContext = viewModel;

            // Customer Location Map
            CustomerMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(42.297295, -71.072019), Distance.FromMiles(1.0)));
            SetPin(viewModel.Pin);
        }

        public void SetPin(Pin pin)
        {
            // A null pin leaves the map and its existing pins untouched.
            if (pin != null)
            {
                Position pinPosition = pin.Position;

                CustomerMap.Pins.Clear();
                CustomerMap.Pins.Add(pin);

                // A pin at the default position is still shown, but the map keeps its current
                // region.
                if (pinPosition != default(Position))
                {
                    CustomerMap.MoveToRegion(MapSpan.FromCenterAndRadius(pinPosition, Distance.FromMiles(1.0)));
                }
            }
        }

        private void OnUniformConfirmedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Copies the checkbox's new checked state into the view model.
            viewModel.UniformConfirmed = e.Value;
        }
    }
}
