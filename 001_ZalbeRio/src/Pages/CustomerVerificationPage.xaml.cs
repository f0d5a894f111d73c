/*
 * Sets up the customer verification page by binding a new view model, prefilling the email field
 * from the identity service, recording whether that address is valid, and adding a phone-call
 * toolbar button.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using ZalbeRio.Behaviors;
using ZalbeRio.ViewModels;

namespace ZalbeRio.Pages {
	public partial class CustomerVerificationPage : CustomerVerificationPageXaml {
		public CustomerVerificationPage() {
			InitializeComponent();

			// create viewmodel 
			var viewModel = new CustomerVerificationViewModel();
			BindingContext = viewModel;

			// prefill the email address from the signed-in account
			string emailAddress = App.Current.Services.IdentityService.EmailAddresses?.FirstOrDefault();
			EmailAddress.Text = emailAddress;

			// The flag is set once from the prefilled value, which is null when the account has no
			// email addresses.
			viewModel.IsValidEmail = EmailValidatorBehavior.IsValidEmail(emailAddress);

			// Handle call to SnapChef
			ToolbarItems.Add(
				new ToolbarItem("Call SnapChef", "phone_white.png", async () => {
					await PhoneUtils.CallRenreFen();
				}, ToolbarItemOrder.Default));
		}
	}
}
