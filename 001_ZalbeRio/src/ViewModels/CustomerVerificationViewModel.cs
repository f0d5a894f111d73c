/*
 * Collects a customer number and email address into an onboarding request and submits it when
 * VerifyCommand runs. The email starts as the first address the identity service knows, and
 * IsValidEmail is set from outside. The command is enabled only when that flag is true and the
 * customer number is positive. On success the device's push notification tags are set to the
 * returned customer id, and the app's main page is replaced with the completion page. On failure
 * an alert is chosen by the kind of error returned.
 */
using Microsoft.AppCenter.Analytics;
using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using ZalbeRio.Pages;
using ZalbeRio.Pages.Base;
using System;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    public class CustomerVerificationViewModel: BaseViewModel
    {
        #region Properties
        private CustomerOnBoardRequest model;
        private Command verifyCommand;
        private bool isValidEmail;

        private readonly App app;
        private readonly IIdentityService identityService;
        private readonly IApiService apiService;
        private readonly INotificationHubService notificationHubService;
        private readonly IDeviceConstants deviceConstants;

        public bool IsValidEmail { get => isValidEmail;
            set
            {
                isValidEmail = value;
                OnPropertyChanged(nameof(IsValidEmail));
                verifyCommand.ChangeCanExecute();
            }
        }
        /// <summary>
        /// Edits go straight into the request model that ExecuteVerify sends.
        /// </summary>
        public string EmailAddress
        {
            get => model.EmailAddress;
            set
            {
                model.EmailAddress = value;
                OnPropertyChanged(nameof(EmailAddress));
                verifyCommand.ChangeCanExecute();
            }
        }
        public string CustomerNumber
        {
            // Zero or a negative number shows as null, so the entry starts blank.
            get => model.CustomerNumber > 0 ? model.CustomerNumber.ToString() : null;
            set
            {
                // Text that doesn't parse as a long, such as "12a" or an empty string, is ignored.
                // The model keeps its last number and no change notice is raised.
                if (long.TryParse(value, out long result))
                {
                    model.CustomerNumber = result;
                    OnPropertyChanged(nameof(CustomerNumber));
                    verifyCommand.ChangeCanExecute();
                }
            }
        }
        private Regex digitsOnlyRegex = new Regex(@"^[0-9]*$");

        public Command VerifyCommand => verifyCommand;
        #endregion

        #region Constructors
        public CustomerVerificationViewModel() : base()
        {
            app = App.Current;
            identityService = app.Services.IdentityService;
            apiService = app.Services.ApiService;
            notificationHubService = app.Services.NotificationHubService;
            deviceConstants = app.Services.Native.DeviceConstants;

            // The request model must exist before the commands and properties below touch it.
            model = new CustomerOnBoardRequest();
            model.EmailAddress = identityService.EmailAddresses?.FirstOrDefault();
            verifyCommand = new Command(
                execute: () => ExecuteVerify(),
                canExecute: () => CanExecuteVerify()
            );

        }
        #endregion
        #region Methods
        /// <summary>
        /// async void because it runs from a Command; IsBusy is cleared right after the call
        /// returns, before any alert. A tap while a call is running is ignored.
        /// </summary>
        private async void ExecuteVerify()
        {
            if (IsBusy) return;
            IsBusy = true;
            var response = await apiService.OnBoardCustomerAsync(model);
            IsBusy = false;

            if (response.IsSuccess)
            {
                Analytics.TrackEvent("Onboarded As Customer");

                var deviceId = deviceConstants.DeviceId;
                // Tags the device with the new customer's id. A tagging failure only shows an
                // alert, and the completion page still replaces the main page afterwards.
                var updateNotificationTagsResponse = await notificationHubService.UpdateNotificationHubTagsAsync(deviceId, new string[] { response.Data.Id.ToString() });

                if (updateNotificationTagsResponse.HasErrors)
                {
                    await app.MainPage.DisplayAlert(TextResources.Alert_Title_Error, TextResources.Alert_Message_Push_Notifications_Registration_Failed, TextResources.OK);
                }

                app.MainPage = new SnapNavigationPage(new OnBoardingCompletePage());
            }
            else if (response.Error != null)
            {
                // A NOT_FOUND code gets the enrollment-specific message, and any other code shows
                // the server's own message.
                if (response.Error.Code == "NOT_FOUND")
                {
                    await app.MainPage.DisplayAlert(TextResources.Alert_Title_Unable_To_Enroll, TextResources.Alert_Message_Unable_To_Enroll_Customer, TextResources.OK);
                }
                else
                {
                    var error = response.Error;

                    await app.MainPage.DisplayAlert(TextResources.Alert_Title_Error, error.Message, TextResources.OK);
                }
            }
            else if (response.ModelErrors != null)
            {
                var modelErrors = response.ModelErrors
                    .Select(e => $"Field: {e.Key}; Error: {e.Value.Code} - {e.Value.Message}");

                var message = string.Join("\n", modelErrors);

                await app.MainPage.DisplayAlert(TextResources.Alert_Title_InvalidRequest, message, TextResources.OK);
            }
            else
            {
                await app.MainPage.DisplayAlert(TextResources.Alert_Title_Error, TextResources.Alert_Message_Error_General, TextResources.OK);
            }
        }

        private bool CanExecuteVerify()
        {
            return (IsValidCustomerNumber && IsValidEmail);
        }
        private bool IsValidCustomerNumber
        {
            get
            {
                // Matches the CustomerNumber getter: only a positive number counts.
                if (model.CustomerNumber <= 0)
                    return false;

                return true;
            }
        }
        #endregion
    }
}
