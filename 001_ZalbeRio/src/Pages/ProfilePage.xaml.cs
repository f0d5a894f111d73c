/*
 * Shows the user's profile through a view model bound as the page's context, reloading its data
 * each time the page appears. A button handler checks the bound profile's address fields, stamps
 * it with the signed-in user's id, saves it and reloads.
 */
using ZalbeRio.Models;
using ZalbeRio.Styles;
using ZalbeRio.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalbeRio.Pages
{
    /// <summary>
    /// Profile Page
    /// </summary>
    public partial class ProfilePage : ProfilePageXaml
    {
        private readonly App app;
        private readonly ProfilePageViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfilePage"/> class.
        /// </summary>
        public ProfilePage()
        {
            InitializeComponent();

            viewModel = new ProfilePageViewModel();

            BindingContext = viewModel;

            ToolbarItems.Add(new ToolbarItem("Call RenreFen", "phone_white.png", async () => await PhoneUtils.CallRenreFen(), ToolbarItemOrder.Default, 0));
        }

        /// <summary>
        /// Base handling runs first, then data loads on every appearance, so returning to the page
        /// refreshes it.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await viewModel.LoadDataAsync();
        }

        /// <summary>
        /// The sender must be a Button whose CommandParameter is a ProfileResponse, or the casts
        /// throw.
        /// </summary>
        public async void UpdateProfile(object sender, EventArgs e)
        {
            Button bt = (Button)sender;
            ProfileResponse po = (ProfileResponse)bt.CommandParameter;
            // Fields are checked in order; the first null or empty one alerts and returns before
            // anything is saved.
            if (po.ZipCode == "" || po.ZipCode == null)
            {
                await DisplayAlert("Alert!", "Zip Code is required", "", "Ok");
                return;
            }
            if (po.Address1 == "" || po.Address1 == null)
            {
                await DisplayAlert("Alert!", "Address 1 is required", "", "Ok");
                return;
            }

            if (po.City == "" || po.City == null)
            {
                await DisplayAlert("Alert!", "City is required", "", "Ok");
                return;
            }
            if (po.State == "" || po.State == null)
            {
                await DisplayAlert("Alert!", "State is required", "", "Ok");
                return;
            }
            // The id comes from the identity service, replacing any bound value.
            po.UserId = App.Current.Services.IdentityService.Id;
            await viewModel.UpdateProfile(po);
            await viewModel.LoadDataAsync();
        }

        public NavigationPage ProfilePage1
        {
            get;
            private set;
        }
    }
}
