/*
 * Shows an available job order's details and swaps the page content between landscape and portrait
 * views as the device orientation changes. Both views receive the same view model, so rebuilding
 * the content on rotation keeps the same data. A static helper checks location permission and
 * requests it if needed. On appearing, the customer address is geocoded in the background and the
 * resulting pin goes to the view model and to whichever view is currently shown.
 */
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using ZalbeRio.Pages.Base;
using ZalbeRio.Views;
using System;
using System.Linq;
using System.Threading.Tasks;
using ZalbeRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace ZalbeRio.Pages
{
    public abstract class AvailableJobOrderDetailsPageXaml : ModelBoundContentPage<AvailableJobOrderDetailsViewModel>
    {
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvailableJobOrderDetailsPage : AvailableJobOrderDetailsPageXaml
    {
        private AvailableJobOrder jobOrder;
        private AvailableJobOrderDetailsViewModel viewModel;
        /// <summary>
        /// Orientation that the current content was built for. SetView compares it with the
        /// service's reading to decide whether to rebuild.
        /// </summary>
        private DeviceOrientations orientation;
        private readonly IDeviceOrientationService deviceOrientationService;

        public AvailableJobOrderDetailsPage(AvailableJobOrder jobOrder, bool hasLocationPermission)
        {
            this.jobOrder = jobOrder;
            this.deviceOrientationService = App.Current.Services.Native.DeviceOrientationService;

            InitializeComponent();

            // The view model must exist before SetView runs, because both views are constructed
            // with it.
            viewModel = new AvailableJobOrderDetailsViewModel(jobOrder, hasLocationPermission);
            BindingContext = viewModel;

            // A size change is used as the signal that the device may have rotated.
            SizeChanged += JobOrderDetailsPage_SizeChanged;
            SetView();

            var toolbarItem = new ToolbarItem("Call RenreFen", "phone_white.png", async () => { await PhoneUtils.CallRenreFen(); });
            ToolbarItems.Add(toolbarItem);
        }

        public static async Task<bool> CheckPermissionsAsync()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                // A disabled permission returns false straight away, with no prompt.
                if (status == PermissionStatus.Disabled)
                    return false;

                if (status != PermissionStatus.Granted)
                {
                    // The explanation alert appears only when the platform asks for one, and
                    // always before the request.
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                    {
                        await App.Current.MainPage.DisplayAlert("Location Optionally Required", "In order to view directions to the job site, permission to use your phone's location is needed.", TextResources.OK);
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                    // If the results have no location entry, status keeps its earlier value, which
                    // is not Granted, so the method returns false.
                    if (results.TryGetValue(Permission.Location, out var permissionStatus))
                    {
                        status = permissionStatus;
                    }
                }

                return status == PermissionStatus.Granted;
            }
            catch (Exception)
            {
                // Any exception from the permission plugin counts as no permission.
                return false;
            }
        }

        private void JobOrderDetailsPage_SizeChanged(object sender, EventArgs e)
        {
            SetView();
        }

        private void SetView()
        {
            // This check skips rebuilding when the size changes but the orientation stays the
            // same.
            if (orientation != deviceOrientationService.Orientation)
            {
                // Any reading other than Landscape selects the portrait view.
                if (deviceOrientationService.Orientation == DeviceOrientations.Landscape)
                    SetToLandscapeView();
                else
                    SetToPortraitView();
            }
        }

        private void SetToLandscapeView()
        {
            orientation = DeviceOrientations.Landscape;
            Content = new AvailableJobOrderDetailsLandscapeView(viewModel);
        }

        private void SetToPortraitView()
        {
            orientation = DeviceOrientations.Portrait;
            Content = new AvailableJobOrderDetailsPortraitView(viewModel);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            var geoCoder = new Geocoder();
            // The address parts are joined with single spaces, so an empty part leaves a double
            // space.
            var address = jobOrder.CustomerAddress1 + " " + jobOrder.CustomerAddress2 + " " + jobOrder.CityStateZip;
            var position = new Xamarin.Forms.Maps.Position();
            var approx = false;
            Task.Run(async () =>
            {
                position = (await geoCoder.GetPositionsForAddressAsync(address)).FirstOrDefault();
                // An empty result makes FirstOrDefault return a default Position, which is (0, 0).
                // That value is read as no match.
                if (position == new Xamarin.Forms.Maps.Position())
                {
                    // The retry drops everything up to the first space, so "12 Main St" becomes
                    // "Main St". If there is no space, IndexOf returns -1 and the whole string is
                    // retried.
                    address = address.Substring(address.IndexOf(' ') + 1).Trim();
                    position = (await geoCoder.GetPositionsForAddressAsync(address)).FirstOrDefault();
                    // The pin is marked approximate whenever the retry ran, even if the retry also
                    // found nothing.
                    approx = true;
                }
            }).ContinueWith(task =>
            {
                // A failed lookup gives no position, so no pin is set.
                if (task.IsFaulted)
                {
                    return;
                }

                // This continuation runs on the synchronization context captured in OnAppearing.
                var pin = new Xamarin.Forms.Maps.Pin
                {
                    Type = PinType.Place,
                    Position = position,
                    Label = jobOrder.CustomerName,
                    Address = approx ? "[APPROXIMATE] " + address : address
                };
                viewModel.Pin = pin;
                if (Content is AvailableJobOrderDetailsLandscapeView landView)
                    Device.BeginInvokeOnMainThread(() => { landView.SetPin(pin); });
                else if (Content is AvailableJobOrderDetailsPortraitView portView)
                    portView.SetPin(pin);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
