using System;
using System.Linq;
using System.Threading.Tasks;
using ZalbeRio.Models;
using ZalbeRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalbeRio.Pages {
  public partial class JobListPage : JobListPageXaml {
    public JobListPage() {
      InitializeComponent();

      BindingContext = new JobListViewModel(null);

      ToolbarItems.Add( new ToolbarItem( "Call RenreFen", "phone_white.png", async () => {
        await PhoneUtils.CallRenreFen();
      }, ToolbarItemOrder.Default, 0 ) );

    }

    protected override async void OnAppearing() {

      base.OnAppearing();

      // The token is awaited before the load so that GetDataAsync starts only after authentication
      // has finished.
      await App.Current.Services.AuthenticationService.GetTokenAsync();
      await ViewModel.GetDataAsync();
    }

    public async void JobOrderTapped(object sender, ItemTappedEventArgs e) {

      var jobOrder = (JobOrder)e.Item;

      var hasLocationPermission = await JobOrderDetailsPage.CheckPermissionsAsync();

      await Navigation.PushAsync( new JobOrderDetailsPage(jobOrder, hasLocationPermission, false) );

    }

    /// <summary>
    /// Setting the dates does not reload the list. Call LoadDataAsync afterwards to apply them.
    /// </summary>
    public void SetDates ( DateTime startDate, DateTime endDate ) {

      ViewModel.StartDate = startDate;
      ViewModel.EndDate   = endDate;

    }

    public async Task LoadDataAsync () { 

      await ViewModel.GetDataAsync();

    }

    /// <summary>
    /// CommandParameter is bound to the row's Id. If its text is not a valid Guid, the constructor
    /// throws FormatException, which the catch below handles.
    /// </summary>
    public async void ApproveNextJob(object sender, EventArgs e) {
      try {
          // Get the button that triggered the event
          var button = (Button)sender;

          // Extract the CommandParameter and convert it to Guid
          var commandParameter = new Guid(Convert.ToString(button.CommandParameter));

          // Get the email address from the IdentityService
          string confirmedBy = App.Current.Services.IdentityService.EmailAddresses?.FirstOrDefault();

          // Call the ApproveNextJob method in the ViewModel with the email address
          await ViewModel.ApproveNextJob(commandParameter, confirmedBy:confirmedBy);

          // Reloading refreshes IsApprove and ShowConfirmed, so the row's Confirm button and
          // status icons show the new state.
          await ViewModel.GetDataAsync();
      } catch (Exception ex) {
          // Handle possible exceptions
          Console.WriteLine("An error occurred: " + ex.Message);
      }
    }

    /// <summary>
    /// confirmedBy is null when the identity has no email addresses.
    /// </summary>
    public async void ApproveAllNextJob(object sender, EventArgs e) {

      // Get the email address from the IdentityService
      string confirmedBy = App.Current.Services.IdentityService.EmailAddresses?.FirstOrDefault();

      // Call the ApproveAllNextJob method in the ViewModel with the email address
      await ViewModel.ApproveAllNextJob(confirmedBy:confirmedBy);

      await ViewModel.GetDataAsync();
    }

  }

}
