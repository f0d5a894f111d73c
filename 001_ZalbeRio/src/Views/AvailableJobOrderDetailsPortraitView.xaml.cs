using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Position = Xamarin.Forms.Maps.Position;
using Xamarin.Forms.Xaml;
using ZalbeRio.Models;
using ZalbeRio.ViewModels;

namespace ZalbeRio.Views
{
    /// <summary>
    /// This is the view for a AvailableJobOrder in portrait mode.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvailableJobOrderDetailsPortraitView : ContentView
    {
        AvailableJobOrder jobOrder;
        AvailableJobOrderDetailsViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ZalbeRio.Views.AvailableJobOrderDetailsPortraitView"/> class.
        /// </summary>
        /// <param name="viewModel">View model.</param>
        public AvailableJobOrderDetailsPortraitView(AvailableJobOrderDetailsViewModel viewModel)
        {
            this.viewModel = viewModel;
            this.jobOrder = viewModel.JobOrder;
            // CustomerMap exists only after this call, so the map calls below must follow it.
            InitializeComponent();

            BindingContext = viewModel;

            //Initialize map to a default location to avoid showing an offshore position.
            CustomerMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(
                                     42.297295, -71.072019), Distance.FromMiles(1.0)));

            // Runs after the default region, so a positioned pin replaces it.
            SetPin(viewModel.Pin);
        }

        /// <summary>
        /// Show the pin. Overwrites any previous pin and moves the map to the
        /// location of the pin if the pin has a position.
        /// </summary>
        /// <param name="pin">Pin.</param>
        public void SetPin(Pin pin)
        {
            // A null pin leaves the current pins and region unchanged.
            if (pin != null)
            {
                Position originalPosition = pin.Position;
                CustomerMap.Pins.Clear();
                CustomerMap.Pins.Add(pin);

                // default(Position) is latitude 0, longitude 0, taken as no position; the map then
                // keeps the region set in the constructor.
                if (originalPosition != default(Position))
                {
                    CustomerMap.MoveToRegion(MapSpan.FromCenterAndRadius(originalPosition, Distance.FromMiles(1.0)));
                }
            }
        }

        /// <summary>
        /// The check box has no binding; this handler is the only way its value reaches the view
        /// model.
        /// </summary>
        void OnUniformConfirmedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Set the viewModel so that it can pass the boolean to the web api when
            // Request is pressed.
            viewModel.UniformConfirmed = e.Value;
        }
    }
}
