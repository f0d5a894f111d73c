/*
 * Collects an email address and an employee number, enables the verify command only when both pass
 * validation, and sends them to the API to enroll the user as an employee. The email is prefilled
 * from the identity service's first address, and nothing in this class sets the email validity
 * flag. Every property setter raises a change notice and re-queries the command's can-execute
 * state. On success the main page is replaced with an onboarding-complete page. On failure, an
 * alert is chosen by which error field the response carries.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AppCenter.Analytics;
using ZalbeRio.Abstractions;
using ZalbeRio.Models;
using ZalbeRio.Pages;
using ZalbeRio.Pages.Base;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    public class EmployeeVerificationViewModel : BaseViewModel
    {
        private EmployeeOnBoardRequest model;
        private Command verifyCommand;
        private bool isValidEmail;

        private readonly App app;
        private readonly IIdentityService identityService;
        private readonly IApiService apiService;

        public EmployeeVerificationViewModel() : base(null)
        {
            app = App.Current;
            identityService = app.Services.IdentityService;
            apiService = app.Services.ApiService;

            model = new EmployeeOnBoardRequest();
            // This is null when the identity service has no addresses or none are available, which
            // leaves the field empty.
            model.EmailAddress = identityService.EmailAddresses?.FirstOrDefault();

            verifyCommand = new Command(ExecuteVerify, CanExecuteVerify);
        }

        public bool IsValidEmail
        {
            get => isValidEmail;
            set
            {
                isValidEmail = value;
                OnPropertyChanged();
                // Re-evaluating can-execute in each setter lets a bound button enable or disable
                // as soon as either check changes.
                verifyCommand.ChangeCanExecute();
            }
        }

        public string EmailAddress
        {
            get => model.EmailAddress;
            set
            {
                model.EmailAddress = value;
                OnPropertyChanged();
                verifyCommand.ChangeCanExecute();
            }
        }

        public string EmployeeNumber
        {
            get => model.EmployeeNumber;
            set
            {
                model.EmployeeNumber = value;
                OnPropertyChanged();
                verifyCommand.ChangeCanExecute();
            }
        }

        public Command VerifyCommand { get => verifyCommand; }

        /// <summary>
        /// The pattern also matches an empty string, but IsValidEmployeeNumber rejects null and
        /// whitespace before it runs.
        /// </summary>
        private Regex digitsOnlyRegex = new Regex(@"^[0-9]*$");

        private async void ExecuteVerify()
        {
            // A tap while a call is running is ignored.
            if (IsBusy) return;
            IsBusy = true;
            var response = await apiService.OnBoardEmployeeAsync(model);
            IsBusy = false;

            // The branches are tested in order: success first, then a single error, then per-field
            // model errors, and otherwise a generic message.
            if (response.IsSuccess)
            {
                Analytics.TrackEvent("Onboarded As Employee");
                app.MainPage = new SnapNavigationPage(new OnBoardingCompletePage());
            }
            else if (response.Error != null)
            {
                // A NOT_FOUND code shows a localized enrollment message instead of the server's
                // own text.
                if (response.Error.Code == "NOT_FOUND")
                {
                    await app.MainPage.DisplayAlert(Localization.TextResources.Alert_Title_Unable_To_Enroll, Localization.TextResources.Alert_Message_Unable_To_Enroll_Employee, Localization.TextResources.OK);
                }
                else
                {
                    var error = response.Error;
                    await app.MainPage.DisplayAlert(Localization.TextResources.Alert_Title_Error, error.Message, Localization.TextResources.OK);
                }
            }
            else if (response.ModelErrors != null)
            {
                // Each entry becomes one line; for example, key EmployeeNumber with code C and
                // message M gives "Field: EmployeeNumber; Error: C - M".
                var messages = response.ModelErrors.Select(e => $"Field: {e.Key}; Error: {e.Value.Code} - {e.Value.Message}");

                var message = string.Join("\n", messages);
                await app.MainPage.DisplayAlert(Localization.TextResources.Alert_Title_InvalidRequest, message, Localization.TextResources.OK);
            }
            else
            {
                await app.MainPage.DisplayAlert(Localization.TextResources.Alert_Title_Error, Localization.TextResources.Alert_Message_Error_General, Localization.TextResources.OK);
            }
        }

        private bool CanExecuteVerify()
        {
            return IsValidEmployeeNumber && IsValidEmail;
        }

        private bool IsValidEmployeeNumber
        {
            get
            {
                string employeeNumber = model.EmployeeNumber;
                if (string.IsNullOrWhiteSpace(employeeNumber))
                {
                    return false;
                }

                if (!digitsOnlyRegex.IsMatch(employeeNumber))
                {
                    return false;
                }

                // A digits-only string can still overflow ulong, for example a 21-digit number,
                // and TryParse rejects it.
                if (!ulong.TryParse(employeeNumber, out ulong result))
                {
                    return false;
                }

                // All-zero input such as "000" passes the regex and parses to 0, so it is refused
                // here.
                if (result == 0)
                {
                    return false;
                }

                return true;
            }
        }
    }
}
