/*
 * Drives the change-password screen: the three bound password fields raise change notifications
 * through UpdateValue, and SaveCommand runs Save. Save first awaits the base form check and then
 * asks the authentication service to swap the current password for the new one. On success the
 * page navigates back; otherwise the service's error message is shown in a failure popup. Validate
 * overrides the base rule hook with the field checks.
 */
using System.Collections.Generic;
using SymeNix.Commands;
using SymeNix.Services.Account;
using SymeNix.Services.Authentication;
using SymeNix.Services.UserInteraction;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditPassword
{
    public class EditPasswordPageViewModel : EditProfileViewModelBase
    {
        #region Fields

        /// <summary>
        /// Used only by Save to send the password change; the account service goes to the base
        /// class instead.
        /// </summary>
        private readonly IAuthenticationService _authenticationService;
        private string _currentPassword;
        private string _newPassword;
        private string _confirmPassword;

        #endregion

        #region EditPasswordPageViewModel

        public EditPasswordPageViewModel(DashboardShellViewModel dashboardShellViewModel,
            INavigationService navigationService,
            IUserInteractionService userInteractionService,
            IAccountService accountService,
            IAuthenticationService authenticationService) : base(dashboardShellViewModel, navigationService, userInteractionService,
          accountService)
        {
            _authenticationService = authenticationService;
            this.Title = "Edit Password";
        }

        #endregion

        #region Properties

        public string CurrentPassword
        {
            get => _currentPassword;
            set => UpdateValue(ref _currentPassword, value);
        }
        
        public string NewPassword
        {
            get => _newPassword;
            set => UpdateValue(ref _newPassword, value);
        }

        public string ConfirmPassword
        {
            get => _confirmPassword;
            set => UpdateValue(ref _confirmPassword, value);
        }

        /// <summary>
        /// A fresh command wrapping Save is built on every read of this property.
        /// </summary>
        public DelegateCommand SaveCommand => new AnalyticsDelegateCommand(Save);

        #endregion

        #region Methods

        public async void Save()
        {
            // Nothing is sent to the service unless the form check passes.
            if (await FormIsValid())
            {
                await ExecuteBackgroundWithCatchAsync(async () =>
                    {
                        // The confirmation value is never sent; it is only compared in Validate.
                        var changeResult = await _authenticationService.ChangePassword(CurrentPassword, NewPassword);
                        if (changeResult.IsSuccess == true)
                        {
                            // Navigation and the popup are posted to the main thread because they
                            // touch the UI from inside the background callback.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await NavigateBack();
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                UserInteractionService.ShowFailureMessagePopupAsync(changeResult.ErrorMessage);
                            });
                        }
                    },
                    doBlockNavigation: true);
            }
        }

        /// <summary>
        /// Each rule is checked on its own and appends its own message. For example, leaving all
        /// three fields null gives the two required messages but no mismatch message, because null
        /// equals null. A whitespace-only new password with the same confirmation gives only the
        /// new-password message.
        /// </summary>
        protected override void Validate(List<string> errors)
        {
            if (string.IsNullOrWhiteSpace(CurrentPassword))
            {
                errors.Add("Current password is required");
            }

            if (string.IsNullOrWhiteSpace(NewPassword))
            {
                errors.Add("New password is required");
            }

            if (NewPassword != ConfirmPassword)
            {
                errors.Add("Confirmation password does not match.");
            }
        }


        #endregion
    }
}
