/*
 * Builds the employee verification screen: it binds a new view model, pre-fills the email entry
 * from the identity service's first stored address, sets the view model's validity flag for that
 * address, and adds a toolbar button that starts a phone call.
 */
using System;
using System.Linq;
using ZalbeRio.ViewModels;
using ZalbeRio.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalbeRio.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeVerificationPage : EmployeeVerificationPageXaml
    {
        public EmployeeVerificationPage()
        {
            InitializeComponent();

            EmployeeVerificationViewModel viewModel = new EmployeeVerificationViewModel();
            BindingContext = viewModel;

            // Set the default email address entered, if any
            var existingEmailAddress = App.Current.Services.IdentityService.EmailAddresses?.FirstOrDefault();
            // The value is null when the identity service holds no address list or the list is
            // empty, so the entry starts blank.
            EmailAddress.Text = existingEmailAddress;
            viewModel.IsValidEmail = EmailValidatorBehavior.IsValidEmail(existingEmailAddress);


            ToolbarItems.Add(new ToolbarItem()
            {
                Text = "Call RenreFen",
                Icon = "phone_white.png",
                Command = new Command(async () =>
                {
                    await PhoneUtils.CallRenreFen();
                })
            });
        }
    }
}
