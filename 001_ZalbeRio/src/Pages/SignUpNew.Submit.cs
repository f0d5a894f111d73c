/*
 * Validates a sign-up form and, depending on the selected role, creates either an employee or a
 * customer account through the authentication and API services. GoToSignUp checks the entries,
 * locks the form, and branches on the role. OnSubmitEmp2 and OnSubmitCust2 each create the account
 * first through SignUpAsync, then file the employee application or the customer onboarding
 * request. The employee path reports its outcome as fixed strings that GoToSignUp compares word
 * for word, so both sides must change together. On success the page is replaced with a new home
 * page whose log-in command is run; on failure the form is unlocked for another try.
 */
using System;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using ZalbeRio;

using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace ZalbeRio.Pages
{
    public partial class SignUpNew : ContentPage
    {
        /// <summary>
        ///  Go to sign-up
        /// </summary>
        private async void GoToSignUp(object sender, EventArgs a)
        {
            // The scroll happens before any check, so it runs even when validation fails.
            await scrollView.ScrollToAsync(0, 0, true);
            // Only a null entry or null text fails here; an empty or all-space email passes this
            // check and is then rejected by the pattern below.
            if (EmailButton?.Text?.Trim() != null)
            {
                string strRegex = @"^[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}$";

                string email = EmailButton.Text.Trim();

                bool emailValidate = Regex.IsMatch(email, strRegex);

                // Null only when the entry or its text is null; an empty password stays as "" and
                // is left to IsPasswordValid.
                string password = PasswordButton?.Text?.Trim();




                // Passes when isVerified is true, the email matches, and the password, its
                // confirmation, both names and a role are filled, plus either a customer number
                // (first group) or both centers (second group).
                if ((isVerified && email != null && PasswordButton.Text != null && ConfirmPasswordButton.Text != null && GivenName.Text != null && Surname.Text != null && Role.SelectedItem != null && CustNo.Text != null && emailValidate != false && password != null) || (isVerified && email != null && PasswordButton.Text != null && ConfirmPasswordButton.Text != null && GivenName.Text != null && Surname.Text != null && Role.SelectedItem != null && FCenter.SelectedItem != null && CCenter.SelectedItem != null && emailValidate != false && password != null))
                {
                    // The untrimmed text is checked and compared here, so leading or trailing
                    // spaces count as part of the password, though the trimmed value was used for
                    // the null check.
                    if (IsPasswordValid(PasswordButton.Text))
                    {
                        if (PasswordButton.Text == ConfirmPasswordButton.Text)
                        {
                            try
                            {
                                // Everything from locking the form to the final alert runs inside
                                // this delegate, so the lock and the alerts below only happen when
                                // ExecuteIfConnected invokes it.
                                await connectivityService.ExecuteIfConnected(async () =>
                                {
                                    // Locks every input and both roles' create and cancel buttons
                                    // and hides the sign-in links, so the form can't be changed or
                                    // submitted again while the requests are in flight.
                                    EmailButton.IsEnabled = false;
                                    PasswordButton.IsEnabled = false;
                                    ConfirmPasswordButton.IsEnabled = false;
                                    GivenName.IsEnabled = false;
                                    Surname.IsEnabled = false;
                                    Role.IsEnabled = false;
                                    CustNo.IsEnabled = false;
                                    FCenter.IsEnabled = false;
                                    CCenter.IsEnabled = false;
                                    CreateCustButton.BackgroundColor = Color.FromHex("#e5e9f0");

                                    CreateCustButton.IsEnabled = false;
                                    CancelCustButton.IsEnabled = false;
                                    CancelCustButton.TextColor = Color.FromHex("#ffffff");
                                    CancelEmpButton.TextColor = Color.FromHex("#ffffff");

                                    GotoSignInCustLabel.IsVisible = false;

                                    CreateEmpButton.IsEnabled = false;
                                    CreateEmpButton.BackgroundColor = Color.FromHex("#e5e9f0");
                                    CancelEmpButton.IsEnabled = false;
                                    Gotosigninemp.IsVisible = false;
                                    // The attempt is counted once the checks above have passed,
                                    // before any request is sent.
                                    Analytics.TrackEvent("Attempted Sign Up");

                                    activityIndicator.IsRunning = true;
                                    activityIndicator.IsVisible = true;

                                    // Only the exact text "Employee" takes the employee path; any
                                    // other selected role goes to the customer branch.
                                    if (Role.SelectedItem.ToString() == "Employee")
                                    {
                                        // OnSubmitEmp2 returns one of four strings; three are
                                        // matched below, and "Not Created", returned when the
                                        // account sign-up fails, falls to the final else.
                                        string result = await OnSubmitEmp2();

                                        if (result == "Created Employee Successfully")
                                        {
                                            activityIndicator.IsRunning = false;
                                            activityIndicator.IsVisible = false;

                                            await App.Current.MainPage.DisplayAlert("Thank you for signing up to be a Renrefen!", "Please sign in with your credentials.", TextResources.OK);
                                            // The new home page is built and its log-in button's
                                            // command run before it becomes the main page, so the
                                            // log-in flow starts from that page right after
                                            // sign-up.
                                            NewHomePage newHomePage = new NewHomePage();
                                            Button LogInButton = newHomePage.FindByName<Button>("LogInNewButton");
                                            LogInButton.IsEnabled = true;
                                            LogInButton.Command.Execute(null);

                                            // Replacing MainPage rather than pushing drops this
                                            // sign-up page and its navigation stack.
                                            Application.Current.MainPage = new NavigationPage(newHomePage);
                                        }
                                        else if (result == "Not Created in DB")
                                        {
                                            activityIndicator.IsRunning = false;
                                            activityIndicator.IsVisible = false;

                                            await App.Current.MainPage.DisplayAlert("Account Creation Unsuccessfull.", "Please try creating account again.", TextResources.OK);
                                            // A new SignUpNew instance replaces this one, so the
                                            // user starts over from a new page rather than this
                                            // filled form.
                                            var newSignUpPage = new SignUpNew();
                                            Application.Current.MainPage = new NavigationPage(newSignUpPage);
                                        }
                                        else if (result == "Already There")
                                        {
                                            activityIndicator.IsRunning = false;
                                            activityIndicator.IsVisible = false;
                                            // Sets both roles' buttons back to the colors they are
                                            // given on every failure path, replacing the color set
                                            // when the form was locked.
                                            CreateCustButton.BackgroundColor = Color.FromHex("#006300");
                                            CreateEmpButton.BackgroundColor = Color.FromHex("#006300");
                                            CancelCustButton.TextColor = Color.FromHex("#006300");
                                            CancelEmpButton.TextColor = Color.FromHex("#006300");
                                            await App.Current.MainPage.DisplayAlert("Account Already Created.", "An account with this email address already exists. Please sign in.", TextResources.OK);
                                            // Names, email and passwords become editable again,
                                            // but role and both centers stay locked, so a retry
                                            // keeps the same role and center selections.
                                            EmailButton.IsEnabled = true;
                                            PasswordButton.IsEnabled = true;
                                            ConfirmPasswordButton.IsEnabled = true;
                                            GivenName.IsEnabled = true;
                                            Surname.IsEnabled = true;
                                            Role.IsEnabled = false;
                                            FCenter.IsEnabled = false;
                                            CCenter.IsEnabled = false;



                                            // Only the employee create and cancel buttons come
                                            // back; the customer ones stay disabled.
                                            CreateEmpButton.IsEnabled = true;

                                            CancelEmpButton.IsEnabled = true;

                                            Gotosigninemp.IsVisible = true;
                                        }
                                        else
                                        {
                                            // Reached for "Not Created" and any other string; the
                                            // form is restored the same way as for a duplicate
                                            // email.
                                            activityIndicator.IsRunning = false;
                                            activityIndicator.IsVisible = false;
                                            CreateCustButton.BackgroundColor = Color.FromHex("#006300");
                                            CreateEmpButton.BackgroundColor = Color.FromHex("#006300");
                                            CancelCustButton.TextColor = Color.FromHex("#006300");
                                            CancelEmpButton.TextColor = Color.FromHex("#006300");
                                            await App.Current.MainPage.DisplayAlert("An unexpected error occurred.", "Please try again in a while.", TextResources.OK);
                                            EmailButton.IsEnabled = true;
                                            PasswordButton.IsEnabled = true;
                                            ConfirmPasswordButton.IsEnabled = true;
                                            GivenName.IsEnabled = true;
                                            Surname.IsEnabled = true;
                                            Role.IsEnabled = false;
                                            FCenter.IsEnabled = false;
                                            CCenter.IsEnabled = false;

                                            CreateEmpButton.IsEnabled = true;

                                            CancelEmpButton.IsEnabled = true;

                                            Gotosigninemp.IsVisible = true;
                                        }


                                    }
                                    else
                                    {

                                        // Throws on text that is not a whole number within long's
                                        // range. Such an exception ends up in the catch below.
                                        long result = long.Parse(CustNo.Text);
                                        // The customer number and email go to checkIfCustomer
                                        // first; no account is created unless it returns true.
                                        if (await apiService.checkIfCustomer(new CustomerOnBoardRequest() { CustomerNumber = result, EmailAddress = email }))
                                        {
                                            // OnSubmitCust2 signs the account up and then onboards
                                            // it; false covers either step failing, and both get
                                            // the same message below.
                                            bool result2 = await OnSubmitCust2();
                                            if (result2 == true)
                                            {
                                                activityIndicator.IsRunning = false;
                                                activityIndicator.IsVisible = false;
                                                await App.Current.MainPage.DisplayAlert("Thank you for signing up to be a customer.", "Please sign in with your credentials.", TextResources.OK);
                                                NewHomePage newHomePage = new NewHomePage();
                                                Button LogInButton = newHomePage.FindByName<Button>("LogInNewButton");
                                                LogInButton.IsEnabled = true;
                                                LogInButton.Command.Execute(null);

                                                Application.Current.MainPage = new NavigationPage(newHomePage);
                                            }
                                            else
                                            {
                                                // Role and centers are not touched here, so they
                                                // keep the locked state set above, while CustNo is
                                                // re-enabled for correction.
                                                activityIndicator.IsRunning = false;
                                                activityIndicator.IsVisible = false;
                                                CreateCustButton.BackgroundColor = Color.FromHex("#006300");
                                                CreateEmpButton.BackgroundColor = Color.FromHex("#006300");
                                                CancelCustButton.TextColor = Color.FromHex("#006300");
                                                CancelEmpButton.TextColor = Color.FromHex("#006300");
                                                await App.Current.MainPage.DisplayAlert("An unexpected error occurred.", "Please try again in a while.", TextResources.OK);
                                                EmailButton.IsEnabled = true;
                                                PasswordButton.IsEnabled = true;
                                                ConfirmPasswordButton.IsEnabled = true;
                                                GivenName.IsEnabled = true;
                                                Surname.IsEnabled = true;
                                                CustNo.IsEnabled = true;
                                                CreateCustButton.IsEnabled = true;
                                                CancelCustButton.IsEnabled = true;
                                                GotoSignInCustLabel.IsVisible = true;
                                                // Only this branch resets IsBusy.
                                                IsBusy = false;
                                            }
                                        }
                                        else
                                        {
                                            // checkIfCustomer returned false, so nothing has been
                                            // created; the customer fields come back so the number
                                            // can be corrected, while role and centers stay
                                            // locked.
                                            activityIndicator.IsRunning = false;
                                            activityIndicator.IsVisible = false;
                                            CreateCustButton.BackgroundColor = Color.FromHex("#006300");
                                            CreateEmpButton.BackgroundColor = Color.FromHex("#006300");
                                            CancelCustButton.TextColor = Color.FromHex("#006300");
                                            CancelEmpButton.TextColor = Color.FromHex("#006300");
                                            await App.Current.MainPage.DisplayAlert("Customer Number doesn't exist.", "Please verify your Customer Number.", TextResources.OK);
                                            EmailButton.IsEnabled = true;
                                            PasswordButton.IsEnabled = true;
                                            ConfirmPasswordButton.IsEnabled = true;
                                            GivenName.IsEnabled = true;
                                            Surname.IsEnabled = true;
                                            Role.IsEnabled = false;
                                            CustNo.IsEnabled = true;
                                            FCenter.IsEnabled = false;
                                            CCenter.IsEnabled = false;


                                            CreateCustButton.IsEnabled = true;
                                            CancelCustButton.IsEnabled = true;

                                            GotoSignInCustLabel.IsVisible = true;
                                        }

                                    }



                                });

                            }
                            catch (Exception ex)
                            {
                                // Any exception from the sign-up flow is reported to App Center;
                                // the user gets the general message and the form back, as after an
                                // unexpected result. The role and both centers stay locked.
                                Crashes.TrackError(ex);
                                activityIndicator.IsRunning = false;
                                activityIndicator.IsVisible = false;
                                CreateCustButton.BackgroundColor = Color.FromHex("#006300");
                                CreateEmpButton.BackgroundColor = Color.FromHex("#006300");
                                CancelCustButton.TextColor = Color.FromHex("#006300");
                                CancelEmpButton.TextColor = Color.FromHex("#006300");
                                await App.Current.MainPage.DisplayAlert("An unexpected error occurred.", "Please try again in a while.", TextResources.OK);
                                EmailButton.IsEnabled = true;
                                PasswordButton.IsEnabled = true;
                                ConfirmPasswordButton.IsEnabled = true;
                                GivenName.IsEnabled = true;
                                Surname.IsEnabled = true;
                                CustNo.IsEnabled = true;
                                CreateCustButton.IsEnabled = true;
                                CancelCustButton.IsEnabled = true;
                                // Unlike the role-specific failure branches, both roles' create
                                // and cancel buttons are re-enabled, since the exception may come
                                // from either path.
                                CreateEmpButton.IsEnabled = true;
                                CancelEmpButton.IsEnabled = true;
                                // Shows again the sign-in link of the chosen role.
                                OnRoleSelectedIndexChanged(Role, EventArgs.Empty);
                            }
                        }
                        else
                        {
                            // The form was never locked on this path, because locking only happens
                            // inside the connected delegate, so only the colors are reset and both
                            // password fields keep their text.
                            await App.Current.MainPage.DisplayAlert("Passwords don't match!", "Confirm your password before proceeding.", TextResources.OK);
                            CreateCustButton.BackgroundColor = Color.FromHex("#006300");
                            CreateEmpButton.BackgroundColor = Color.FromHex("#006300");

                            CancelCustButton.TextColor = Color.FromHex("#006300");
                            CancelEmpButton.TextColor = Color.FromHex("#006300");
                        }
                    }
                    else
                    {
                        // An invalid password empties both password fields, so the user must type
                        // and confirm a new one.
                        CreateCustButton.BackgroundColor = Color.FromHex("#006300");
                        CreateEmpButton.BackgroundColor = Color.FromHex("#006300");
                        CancelCustButton.TextColor = Color.FromHex("#006300");
                        CancelEmpButton.TextColor = Color.FromHex("#006300");
                        await App.Current.MainPage.DisplayAlert("The specified password does not comply with password complexity requirements.", "Please enter a valid password.", TextResources.OK);
                        PasswordButton.Text = string.Empty;
                        ConfirmPasswordButton.Text = string.Empty;
                    }

                }
                else if (!isVerified)
                {
                    // Failures are reported in a fixed order: unverified number first, then a bad
                    // email, then a missing password, then any other gap, so only the first
                    // problem is shown.
                    await App.Current.MainPage.DisplayAlert("Verify your number!", "Please verify your number before proceeding.", TextResources.OK);
                }
                else if (emailValidate == false)
                {
                    await App.Current.MainPage.DisplayAlert("The specified email is not a valid email.", "Please enter a valid email address.", TextResources.OK);
                }
                else if (password == null)
                {
                    await App.Current.MainPage.DisplayAlert("Password is missing!", "Please enter your password before proceeding.", TextResources.OK);
                }
                else
                {
                    // Reached when verification, email and password are fine but the confirmation,
                    // a name or the role is missing, or neither a customer number nor both centers
                    // are given.
                    await App.Current.MainPage.DisplayAlert("Missing Information.", "Please complete your details.", TextResources.OK);
                }


            }
            else
            {
                // The same message covers a missing email entry or a null email text.
                await App.Current.MainPage.DisplayAlert("Missing Information.", "Please complete your details.", TextResources.OK);
            }
        }

      

        /// <summary>
        ///  Do signup work of Onboard employee
        /// </summary>
        /// <returns>status text of the employee sign-up.</returns>
        private async Task<string> OnSubmitEmp2()
        {
            // The duplicate check and the application below both use the trimmed email.
            string email = EmailButton.Text.Trim();
            
  
            // Any non-null answer from isEmailThere counts as an existing account and returns
            // before SignUpAsync runs, so no second account is created for that email.
            if (await isEmailThere(email) != null)
            {
                return "Already There";

            }
            else if (await OnSubmitEmp() == "Created")
            {
               

                // franId and ccId go in as they stand, the phone comes from PhoneButton, and the
                // four address fields get the fixed text "To be updated".
                EmployeeApplication application = new EmployeeApplication()
                {
                    FranchiseId = franId,
                    CostCenterId = ccId,
                    FirstName = GivenName.Text,
                    LastName = Surname.Text,
                    Phone = PhoneButton.Text,
                    Email = EmailButton.Text.Trim(),
                    Address = "To be updated",
                    ZipCode = "To be updated",
                    State = "To be updated",
                    City = "To be updated",
                };
               



            
            // The sign-up has already returned "Created" here, so a false result leaves a created
            // account without a filed application, which GoToSignUp reports as "Not Created in
            // DB".
            if (await apiService.SendNewEmployeeApplicationAsync(application))
            {                    

                 return "Created Employee Successfully";
            }
            else
            {
                  return "Not Created in DB";

            }
        }
                

            else
            {
                // The sign-up returned something other than "Created"; GoToSignUp has no dedicated
                // case for this text and shows its general error.
                return "Not Created";
            }

        }
         

        /// <summary>
        ///  Do signup work of Onboard employee
        /// </summary>
        /// <returns>result of the account sign-up.</returns>
        private async Task<string> OnSubmitEmp()
        {
            // The email is trimmed, but the password and names go through as typed, matching what
            // GoToSignUp validated.
            string email = EmailButton.Text.Trim();
            string password = PasswordButton.Text;
            string givenname = GivenName.Text;
            string surname = Surname.Text;

            // OnSubmitEmp2 treats only the exact text "Created" as success; any other value ends
            // up as "Not Created".
            return await authenticationService.SignUpAsync(givenname, surname, email, password);

        }

        /// <summary>
        ///  Do signup work of Onboard Customer2
        /// </summary>
        /// <returns>boolean result of whether the onboarding was successfull.</returns>
        private async Task<bool> OnSubmitCust2()
        {

            // The account is created first, and onboarding runs only when it was created.
            string result1 = await OnSubmitCus();
            // CustNo.Text already passed long.Parse in GoToSignUp and the field is disabled
            // meanwhile, so this conversion yields the same number.
            string result2 = CustNo.Text;
            string email = EmailButton.Text.Trim();
             long id1 = Convert.ToInt64(result2);
            if (result1 == "Created")
            {
                // The request carries the same number and email that checkIfCustomer accepted.
                CustomerOnBoardRequest cus = new CustomerOnBoardRequest()
                {
                    CustomerNumber = id1,
                    EmailAddress = email,
                };

                
             // The result is true only when both the sign-up and this onboarding call succeed.
             if (await apiService.OnBoardNewCustomerAsync(cus))
             {
                 return true;
             }
             else
             {
                 return false;
             }
            }
            else
            {
                // A sign-up result other than "Created" skips onboarding entirely, and GoToSignUp
                // shows the same error as for a failed onboarding.
                return false;
            }
        
        }

        /// <summary>
        ///  Do signup work of Onboard Customer
        /// </summary>
        /// <returns>result of the account sign-up.</returns>
        private async Task<string> OnSubmitCus()
        {
            // Same inputs as OnSubmitEmp: trimmed email, untrimmed password and names.
            // OnSubmitCust2 counts only the exact text "Created" as success.
            string email = EmailButton.Text.Trim();
            string password = PasswordButton.Text;
            string givenname = GivenName.Text;
            string surname = Surname.Text;

            return await authenticationService.SignUpAsync(givenname, surname, email, password);

           
        }
        /// <summary>
        /// Tags the device's notification registration with identityService's Id as a string; an
        /// empty Guid skips the call.
        /// </summary>
        private async Task UpdateNotificationHub()
        {
            if (identityService.Id != Guid.Empty)
            {
                string deviceId = deviceConstants.DeviceId;
                await notificationHubService.UpdateNotificationHubTagsAsync(deviceId, new string[] { identityService.Id.ToString() });
            }
        }
        private async void OnCancel(object sender, EventArgs e)
        {
            
            // Pushes a new home page on top of this one, so this sign-up page stays on the
            // navigation stack beneath it, unlike the success path, which replaces MainPage.
            await Navigation.PushAsync(new NewHomePage());

        }
    }
}
