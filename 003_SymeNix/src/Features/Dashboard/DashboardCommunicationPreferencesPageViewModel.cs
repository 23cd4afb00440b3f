/*
 * Backs a communication preferences page whose email and SMS choices are copied from the shared
 * dashboard profile and held locally until the user saves. Save checks connectivity, sends both
 * flags to the account service off the UI thread, then pops the page on success or shows a failure
 * popup. Cancel pops the page without sending anything. Push notification state is tracked only on
 * iOS, through a platform service resolved from the Xamarin DependencyService, and the request,
 * refresh and settings commands all go through that service.
 */
using System.Threading.Tasks;
using System;
using Prism.Navigation;
using System.Runtime.CompilerServices;
using SymeNix.Common.ViewModels;
using SymeNix.Commands;
using Xamarin.Forms;
using SymeNix.Services.PushNotifications;
using Xamarin.Essentials;
using SymeNix.Services.UserInteraction;
using SymeNix.Services.Account;

namespace SymeNix.Features.Dashboard
{
    class DashboardCommunicationPreferencesPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Account service used only by Save to send the edited opt-in flags.
        /// </summary>
        readonly IAccountService _accountService;

        private bool _isEmailOptIn;
        public bool IsEmailOptIn
        {
            get => _isEmailOptIn;
            set
            {
                if (_isEmailOptIn == value)
                    return;

                _isEmailOptIn = value;
                RaisePropertyChanged(nameof(IsEmailOptIn));
            }
        }

        private bool _isSmsOptIn;
        public bool IsSmsOptIn
        {
            get => _isSmsOptIn;
            set
            {
                if (_isSmsOptIn == value)
                    return;

                _isSmsOptIn = value;
                RaisePropertyChanged(nameof(IsSmsOptIn));
            }
        }

        /// <summary>
        /// Starts false and is only updated on iOS by UpdateArePushNotificationsEnabledAsync, so on
        /// other platforms it stays false.
        /// </summary>
        private bool _arePushNotificationsEnabled;
        public bool ArePushNotificationsEnabled
        {
            get => _arePushNotificationsEnabled;
            set
            {
                if (_arePushNotificationsEnabled == value)
                    return;

                _arePushNotificationsEnabled = value;
                RaisePropertyChanged(nameof(ArePushNotificationsEnabled));
            }
        }

        /// <summary>
        /// Platform-specific push service, assigned once in the constructor and used by the
        /// request, refresh and settings commands.
        /// </summary>
        private IPushNotificationsService _pushNotificationsServiceField;
        private IPushNotificationsService _pushNotificationsService
        {
            get => _pushNotificationsServiceField;
            set
            {
                if (Equals(_pushNotificationsServiceField, value))
                    return;

                _pushNotificationsServiceField = value;
                RaisePropertyChanged(nameof(_pushNotificationsService));
            }
        }

        /// <summary>
        /// Shared shell view model; its Profile supplies the starting opt-in values.
        /// </summary>
        private DashboardShellViewModel _dashboard;
        public DashboardShellViewModel Dashboard
        {
            get => _dashboard;
            set
            {
                if (Equals(_dashboard, value))
                    return;

                _dashboard = value;
                RaisePropertyChanged(nameof(Dashboard));
            }
        }

        /// <summary>
        /// Requires dashboardShellViewModel and its Profile to be non-null, because both are read
        /// here.
        /// </summary>
        public DashboardCommunicationPreferencesPageViewModel(DashboardShellViewModel dashboardShellViewModel,
            INavigationService navigationService,
            IUserInteractionService userInteractionService,
            IAccountService accountService)
            : base(navigationService: navigationService, userInteractionService: userInteractionService)
        {
            Title = "Communication Preferences";
            Dashboard = dashboardShellViewModel;
            _accountService = accountService;

            // Resolved from Xamarin's DependencyService rather than injected like the other
            // services, so each platform registers its own implementation there.
            _pushNotificationsService = DependencyService.Get<IPushNotificationsService>();

            // Initialize to the current preferences
            IsEmailOptIn = Dashboard.Profile.IsEmailOptIn;
            // The values are copied, so toggling the switches leaves the profile unchanged until
            // Save succeeds.
            IsSmsOptIn = Dashboard.Profile.IsSmsOptIn;

            CancelCommand = new AnalyticsDelegateCommand(Cancel);
            SaveCommand = new AnalyticsDelegateCommand(Save);
            // The predicate makes this command executable only while ArePushNotificationsEnabled
            // is false.
            RequestPushNotificationPermissionCommand = new AnalyticsDelegateCommand(RequestPushNotificationPermission, () => !ArePushNotificationsEnabled);
            OpenSystemSettingsCommand = new AnalyticsDelegateCommand(OpenSystemSettings);
        }

        #region CancelCommand
        private AnalyticsDelegateCommand _cancelCommand;
        public AnalyticsDelegateCommand CancelCommand
        {
            get => _cancelCommand;
            set
            {
                if (Equals(_cancelCommand, value))
                    return;

                _cancelCommand = value;
                RaisePropertyChanged(nameof(CancelCommand));
            }
        }

        /// <summary>
        /// Closes the page without calling the account service, so any unsaved toggles are dropped.
        /// </summary>
        async void Cancel()
        {
            await Shell.Current.Navigation.PopAsync();
        }
        #endregion

        #region SaveCommand
        private AnalyticsDelegateCommand _saveCommand;
        public AnalyticsDelegateCommand SaveCommand
        {
            get => _saveCommand;
            set
            {
                if (Equals(_saveCommand, value))
                    return;

                _saveCommand = value;
                RaisePropertyChanged(nameof(SaveCommand));
            }
        }

        async void Save()
        {
            // Returns true when it has already shown a no-connectivity alert; in that case nothing
            // is sent and the page stays open.
            var noConnectivityAlertDisplayed = await UserInteractionService.WarnUserIfNoConnectivityAsync();

            if (!noConnectivityAlertDisplayed)
            {
                // Disposing the value returned by ShowProgressDialog ends the dialog's using block
                // once the background task has finished.
                using (UserInteractionService.ShowProgressDialog("Updating preferences"))
                {
                    // The account call runs on a thread-pool thread, and the IsEmailOptIn and
                    // IsSmsOptIn values it sends are read when that call starts.
                    await Task.Run(async () =>
                    {
                        var success = await _accountService.UpdateCommunicationPreferences(IsEmailOptIn, IsSmsOptIn);

                        // Navigation and popups must happen on the UI thread, so the outcome is
                        // posted back to it instead of being handled on the background thread.
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            if (success)
                            {
                                // On success the page closes; on failure it stays open with the
                                // user's edits still in place so they can retry.
                                await Shell.Current.Navigation.PopAsync();
                            }
                            else
                            {
                                await UserInteractionService.ShowFailureMessagePopupAsync("There was an error updating your preferences.");
                            }
                        });
                    });
                }
            }
        }
        #endregion

        #region RequestPushNotificationPermissionCommand
        private AnalyticsDelegateCommand _requestPushNotificationPermissionCommand;
        public AnalyticsDelegateCommand RequestPushNotificationPermissionCommand
        {
            get => _requestPushNotificationPermissionCommand;
            set
            {
                if (Equals(_requestPushNotificationPermissionCommand, value))
                    return;

                _requestPushNotificationPermissionCommand = value;
                RaisePropertyChanged(nameof(RequestPushNotificationPermissionCommand));
            }
        }

        /// <summary>
        /// On non-iOS platforms this does nothing. Registering shows the system prompt, and the
        /// refresh that follows reads the resulting state, so a refused prompt leaves the flag
        /// false.
        /// </summary>
        public async void RequestPushNotificationPermission()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                // We only register for push notifications on tap on iOS. If they are not registered, but have never been asked
                // we want to prompt them for permissions. If they have declined before, they can only edit the setting in System 
                // settings cause iOS is the pits.

                if (!ArePushNotificationsEnabled)
                {
                    await _pushNotificationsService.RegisterForNotifications();
                    await UpdateArePushNotificationsEnabledAsync();
                }
            }
        }

        /// <summary>
        /// Pages that need the current state must call this themselves, because the constructor
        /// never does; without that call the flag stays false and the request command stays
        /// enabled.
        /// </summary>
        public async Task UpdateArePushNotificationsEnabledAsync()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Asks the platform whether the app is currently registered, which reflects any
                // change the user made in system settings.
                var arePushNotificationsEnabled = await _pushNotificationsService.IsRegisteredAsync();
                this.ArePushNotificationsEnabled = arePushNotificationsEnabled;
            }
        }
        #endregion

        #region OpenSystemSettingsCommand
        private AnalyticsDelegateCommand _openSystemSettingsCommand;
        public AnalyticsDelegateCommand OpenSystemSettingsCommand
        {
            get => _openSystemSettingsCommand;
            set
            {
                if (Equals(_openSystemSettingsCommand, value))
                    return;

                _openSystemSettingsCommand = value;
                RaisePropertyChanged(nameof(OpenSystemSettingsCommand));
            }
        }

        /// <summary>
        /// Gives users who refused the prompt a way to change the permission in system settings;
        /// the flag is not refreshed here.
        /// </summary>
        public void OpenSystemSettings()
        {
            _pushNotificationsService.OpenSettings();
        }
        #endregion
    }
}
