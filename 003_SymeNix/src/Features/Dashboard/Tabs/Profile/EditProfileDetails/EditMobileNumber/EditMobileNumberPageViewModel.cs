/*
 * Changes the account's mobile number in two steps. SendVerificationCode removes spaces from the
 * typed number, asks the registration service to text a code, and on success records that number
 * in a private property and sets a message that also reveals the code entry. Save then submits
 * that recorded number together with the typed code, refreshes the profile on success and
 * navigates back, and otherwise shows the service's error text. Because Save uses the recorded
 * number, later edits to NewPhoneNumber have no effect until a new code is sent.
 */
using Prism.Commands;
using SymeNix.Features.Register.Services;
using Prism.Navigation;
using Xamarin.Forms;
using System.Collections.Generic;
using System;
using SymeNix.Features.Login;
using SymeNix.Services.Account;
using SymeNix.Services.UserInteraction;
using SymeNix.Commands;

namespace SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditMobileNumber
{
    public class EditMobileNumberPageViewModel : EditProfileViewModelBase
    {
        private readonly IRegistrationService _registrationService;
        private string _phoneNumberValue;
        private string _newPhoneNumber;
        private string _verificationCode;
        private string _verificationSentMessage;

        /// <summary>
        /// Holds the space-free number the last code was successfully sent to; only
        /// SendVerificationCode sets it and Save reads it.
        /// </summary>
        private string  _phoneNumber
        {
            get { return _phoneNumberValue; }
            set { if (string.Equals(_phoneNumberValue, value)) { return; } _phoneNumberValue = value; RaisePropertyChanged(); }
        }

        public string NewPhoneNumber
        {
            get { return _newPhoneNumber; }
            set { if (string.Equals(_newPhoneNumber, value)) { return; } _newPhoneNumber = value; RaisePropertyChanged(); }
        }
        public string VerificationCode
        {
            get { return _verificationCode; }
            set { if (string.Equals(_verificationCode, value)) { return; } _verificationCode = value; RaisePropertyChanged(); }
        }

        public string VerificationSentMessage
        {
            get { return _verificationSentMessage; }
            // VerificationCodeVisible is computed from this message, so its change notification is
            // raised here as well.
            set { if (string.Equals(_verificationSentMessage, value)) { return; } _verificationSentMessage = value; RaisePropertyChanged(nameof(VerificationCodeVisible)); RaisePropertyChanged(); }
        }

        /// <summary>
        /// False until a send succeeds and sets a non-blank message.
        /// </summary>
        public bool VerificationCodeVisible
        {
            get { return !string.IsNullOrWhiteSpace(VerificationSentMessage); }
        }

        public DelegateCommand SendVerificationCodeCommand
        {
            get
            {
                return new AnalyticsDelegateCommand(new Action(SendVerificationCode));
            }
        }

        public DelegateCommand SaveCommand
        {
            get
            {
                return new AnalyticsDelegateCommand(new Action(Save));
            }
        }

        public EditMobileNumberPageViewModel(DashboardShellViewModel dashboardShellViewModel, INavigationService navigationService, IUserInteractionService userInteractionService, IAccountService accountService, IRegistrationService registrationService)
            : base(dashboardShellViewModel, navigationService, userInteractionService, accountService)
        {
            _registrationService = registrationService;

            Title = "Edit Mobile Number";
        }

        public async void SendVerificationCode()
        {
            // FormIsValid runs Validate; only a non-blank number gets past this check.
            if (await FormIsValid())
            {
                var phoneNumber = NewPhoneNumber;
                // Only plain spaces are removed, so "07 700 900 123" becomes "07700900123"; tabs,
                // dashes and brackets stay in the number.
                phoneNumber = phoneNumber.Replace(" ", "");

                await ExecuteBackgroundWithCatchAsync(async () =>
                {
                    using (UserInteractionService.ShowProgressDialog("Sending verification code"))
                    {
                        var response = await _registrationService.SendVerificationCode(phoneNumber, false);

                        // When VerificationSent is not true, no message is set and the number the
                        // last code went to stays; the registration service shows the reason.
                        if (response.Result.VerificationSent == true)
                        {
                            // The stripped number is kept, not the typed text, so the number Save
                            // submits matches the one in the sent message.
                            _phoneNumber = phoneNumber;
                            VerificationSentMessage = "Verification Code Sent to " + _phoneNumber;
                        }
                    }
                }
                , true);
            }
        }

        public async void Save()
        {
            // Save does not run the form check; its only local check is for a non-blank code.
            if (string.IsNullOrWhiteSpace(VerificationCode))
            {
                await UserInteractionService.ShowErrorMessagePopupAsync("Verification Code is Required");
                return;
            }

            await ExecuteBackgroundWithCatchAsync(async () =>
            {
                using (UserInteractionService.ShowProgressDialog("Verifying code"))
                {
                    // Submits the recorded number, not NewPhoneNumber, with the code the user
                    // entered.
                    var response = await _registrationService.VerifySmsCodeAndChangeNumber(_phoneNumber, VerificationCode);

                    // The result is handled on the UI thread because it can lead to navigation and
                    // popups.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (response.IsSuccess == true)
                        {
                            // The profile is refreshed before navigating back, so the previous
                            // page can show the new number.
                            await _accountService.UpdateProfileViewModel();
                            await NavigateBack();

                        }
                        else
                        {
                            await UserInteractionService.ShowErrorMessagePopupAsync(response.ErrorMessage);
                        }
                    });
                }
            }
            , true);
        }

        protected override void Validate(List<string> errors)
        {
            var phoneNumber = NewPhoneNumber;
            // The null-conditional call lets a null entry fall through to the required message
            // instead of throwing.
            phoneNumber = phoneNumber?.Replace(" ", "");

            if (string.IsNullOrWhiteSpace(phoneNumber))
            {
                errors.Add("New Phone Number is Required");
            }
        }
    }
}
