/*
 * Backs a profile screen by fetching the signed-in identity's profile details from the API and
 * sending edits back, with IsBusy set true for the duration of each call. The services are taken
 * from App.Current once, in the constructor. ProfileCommand runs LoadDataAsync, which replaces
 * ProfileView.
 */
using Microsoft.AppCenter.Crashes;
using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{

    public class ProfilePageViewModel : BaseViewModel
    {
        readonly App app;
        readonly IApiService apiService;
        readonly IIdentityService identityService;
        readonly IConnectivityService connectivityService;
        private bool isEmployee;

        public ProfileResponse ProfileView { get; private set; } = new ProfileResponse();

        public Command ProfileCommand { get; private set; }
        public Command BackTodashboard { get; private set; }

        public ProfilePageViewModel() : base(null)
        {
            // throws Exception if App.Current is null.
            app = App.Current;

            apiService = app.Services.ApiService;
            identityService = app.Services.IdentityService;
            connectivityService = app.Services.ConnectivityService;

            ProfileCommand = new Command(async () => await LoadDataAsync());

        }

        public async Task LoadDataAsync()
        {
            IsBusy = true;
            ProfileView = new ProfileResponse();
            ProfileView = await LoadProfileDataAsync();
            // ProfileView's private setter raises no notification, so this explicit call is what
            // lets bindings see the newly loaded object.
            OnPropertyChanged(nameof(ProfileView));
            IsBusy = false;
        }

        private async Task<ProfileResponse> LoadProfileDataAsync()
        {
            var id = identityService.Id;
            // The employee flag is read again on every load and kept in a field, then passed with
            // the id to select which profile details the API returns.
            isEmployee = identityService.IsEmployee;
            return await apiService.GetProfileDetailsAsync(id, isEmployee);
        }

        public async Task UpdateProfile(ProfileResponse model)
        {
            IsBusy = true;

            await apiService.UpdateProfile(model);
            IsBusy = false;

        }
        
    }
}
