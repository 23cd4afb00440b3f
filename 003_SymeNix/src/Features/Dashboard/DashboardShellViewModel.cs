/*
 * Backs the dashboard shell screen: it mirrors the account service's profile and the device's
 * connectivity into bindable properties, holds layout and animation state for a header that the
 * view writes and reads, and exposes commands that go to Shell routes or push popup pages. The
 * constructor wires it all up: it subscribes to connectivity and account change events, seeds
 * IsOffline and Profile from the services, and creates every command, so no command property is
 * null after construction. Each property setter returns early on an unchanged value, so
 * PropertyChanged fires only on a real change.
 */
using SymeNix.Common.ViewModels;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using SymeNix.Extensions.Types;
using SymeNix.Services.Account;
using Xamarin.Forms;
using SymeNix.Services.Settings;
using SymeNix.Services.NetworkConnectivity;
using System.ComponentModel;
using SymeNix.Commands;
using Prism.Commands;
using Rg.Plugins.Popup.Services;
using SymeNix.Services.UserInteraction;

namespace SymeNix.Features.Dashboard
{
    public class DashboardShellViewModel : ViewModelBase
    {

        /// <summary>
        /// The services are kept for the life of the view model, and the handlers below read from
        /// them each time they run instead of caching values.
        /// </summary>
        private readonly ISettingsService _settingsService;
        private readonly IAccountService _accountService;
        private readonly IConnectivityService _connectivityService;
        private readonly IMobileSettingsService _mobileSettingsService;
        public DashboardShellViewModel(INavigationService navigationService, IAccountService accountService, IUserInteractionService userInteractionService, ISettingsService settingsService,
                                       IConnectivityService connectivityService, IMobileSettingsService mobileSettingsService)
                                       : base(navigationService, userInteractionService)
        {

            _accountService = accountService;



            _settingsService = settingsService;

            _connectivityService = connectivityService;

            _mobileSettingsService = mobileSettingsService;
            // The handler for this static event ignores its arguments and asks
            // _connectivityService for the current state instead.
            Xamarin.Essentials.Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            // Seeds the offline flag once, so bindings show the right state before the first
            // connectivity change arrives.
            IsOffline = !_connectivityService.HasInternetAccess;
            // Profile is copied only once here. Later updates come through the PropertyChanged
            // subscription that follows, which reaches the account service through an
            // INotifyPropertyChanged cast.
            Profile = _accountService.Profile;



            (_accountService as INotifyPropertyChanged).PropertyChanged += DashboardShellViewModel_PropertyChanged;

            // Each command wraps one private handler. Three of them are stored in
            // DelegateCommand-typed properties, which works because AnalyticsDelegateCommand is
            // assignable to DelegateCommand.
            AddMoreCommand = new AnalyticsDelegateCommand(AddMore);
            RedeemVoucherCommand = new AnalyticsDelegateCommand(RedeemVoucher);
            VerifyAgeCommand = new AnalyticsDelegateCommand(VerifyAge);
            LoyaltyStreakCommand = new AnalyticsDelegateCommand(LoyaltyStreak);
            BalanceConditionsCommand = new AnalyticsDelegateCommand(BalanceConditions);
            MembershipConditionsCommand = new AnalyticsDelegateCommand(MembershipConditions);
            UserDismissedAgeVerificationApprovedNotificationCommand = new AnalyticsDelegateCommand(UserDismissedAgeVerificationApprovedNotification);
            UpdateProfilePictureCommand = new AnalyticsDelegateCommand(UpdateProfilePicture);
        }

        /// <summary>
        /// Filters the account service's notifications down to the Profile property name. A change
        /// to any other property of the service leaves this view model's Profile untouched.
        /// </summary>
        private void DashboardShellViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IAccountService.Profile))
            {
                Profile = _accountService.Profile;
            }
        }

        /// <summary>
        /// Going online asks the account service to refresh the profile and clears IsOffline right
        /// away, without waiting for that refresh. Any new profile then reaches this class through
        /// the PropertyChanged handler above.
        /// </summary>
        private void Connectivity_ConnectivityChanged(object sender, Xamarin.Essentials.ConnectivityChangedEventArgs e)
        {
            if (_connectivityService.HasInternetAccess)
            {
                _accountService.UpdateProfileViewModel();
                IsOffline = false;
            }
            else
            {
                IsOffline = true;
            }
        }

        /// <summary>
        /// Navigates by registered Shell route name. Because the handler is async void, the command
        /// returns before navigation finishes.
        /// </summary>
        private async void RedeemVoucher()
        {
            await Shell.Current.GoToAsync("RedeemVoucherPage");
       }

        private async void AddMore()
        {

            await Xamarin.Forms.Shell.Current.GoToAsync("TopUpPage");
        }

        public event EventHandler TabChanging;

        /// <summary>
        /// Lets the view or another caller tell subscribers that a tab switch is about to happen.
        /// With no subscribers, the null-conditional invoke does nothing.
        /// </summary>
        public void RaiseTabChangingEvent()
        {
            TabChanging?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Starts at 500 from its backing field. This class only stores the value for the view to
        /// bind to.
        /// </summary>
        public uint AnimationDuration
        {
            get { return animationDuration; }
            set
            {
                if (animationDuration == value) return;
                animationDuration = value;
                RaisePropertyChanged(nameof(AnimationDuration));
            }
        }

        public int CornerRadius
        {
            get => cornerRadius;
            set
            {
                if (cornerRadius == value) return;
                cornerRadius = value;
                RaisePropertyChanged(nameof(CornerRadius));
            }
        }

        public double CollapsedDividerStartX
        {
            get { return collapsedDividerStartX; }
            set
            {
                if (collapsedDividerStartX == value) return;
                collapsedDividerStartX = value;
                RaisePropertyChanged(nameof(CollapsedDividerStartX));
            }
        }

        /// <summary>
        /// Uses Nullable.Equals, so two nulls count as equal, and null against any Thickness counts
        /// as a change. The check reads the getter, which returns the same backing field.
        /// </summary>
        public Thickness? ContentMargin
        {
            get => contentMargin;
            set
            {
                if (Nullable.Equals(ContentMargin, value)) return;
                contentMargin = value;
                RaisePropertyChanged(nameof(ContentMargin));
            }
        }

        /// <summary>
        /// The header flags and rectangles from here down are written from outside this class. Only
        /// their change notification happens here.
        /// </summary>
        public bool IsHeaderExpanded
        {
            get => isHeaderExpanded;
            set
            {
                if (isHeaderExpanded == value) return;
                isHeaderExpanded = value;
                RaisePropertyChanged(nameof(IsHeaderExpanded));
            }
        }
        /// <summary>
        /// Rectangle is a struct, so == compares position and size. Assigning an equal rectangle
        /// raises nothing.
        /// </summary>
        public Rectangle CollapsedRect
        {
            get { return collapsedRect; }
            set
            {
                if (collapsedRect == value) return;
                collapsedRect = value;
                RaisePropertyChanged(nameof(CollapsedRect));
            }
        }

        public Rectangle ExpandedRect
        {
            get => expandedRect;
            set
            {
                if (expandedRect == value) return;
                expandedRect = value;
                RaisePropertyChanged(nameof(ExpandedRect));
            }
        }

        public bool IsHeaderInitialized
        {
            get { return isHeaderInitialized; }
            set
            {
                if (isHeaderInitialized == value) return;
                isHeaderInitialized = value;
                RaisePropertyChanged(nameof(IsHeaderInitialized));
            }
        }

        /// <summary>
        /// Command setters keep the same guard through object.Equals, so assigning the current
        /// command again raises no notification.
        /// </summary>
        public AnalyticsDelegateCommand AddMoreCommand
        {
            get { return addMoreCommand; }
            set
            {
                if (Equals(addMoreCommand, value)) return;
                addMoreCommand = value;
                RaisePropertyChanged(nameof(AddMoreCommand));
            }
        }

        public AnalyticsDelegateCommand RedeemVoucherCommand
        {
            get { return redeemVoucherCommand; }
            set
            {
                if (Equals(redeemVoucherCommand, value)) return;
                redeemVoucherCommand = value;
                RaisePropertyChanged(nameof(RedeemVoucherCommand));
            }
        }

        /// <summary>
        /// Starts false, but the constructor overwrites it from the connectivity service before any
        /// binding reads it.
        /// </summary>
        private bool _isOffline;

        public bool IsOffline
        {
            get { return _isOffline; }
            set
            {
                if (_isOffline == value) return;
                _isOffline = value;
                RaisePropertyChanged(nameof(IsOffline));
            }
        }

        /// <summary>
        /// This is the awaitable form of the refresh that starts on reconnect. It does not assign
        /// Profile itself; any new profile arrives through the PropertyChanged handler.
        /// </summary>
        public async Task UpdateProfile()
        {
            await _accountService.UpdateProfileViewModel();
        }

        /// <summary>
        /// Awaits the settings fetch and keeps no result. This class stores nothing from it.
        /// </summary>
        public async Task UpdateMobileSettings()
        {
            await _mobileSettingsService.GetMobileSettings();
        }

        public ProfileViewModel Profile
        {
            get { return profile; }
            set
            {
                if (Equals(profile, value)) return;
                profile = value;
                RaisePropertyChanged(nameof(Profile));
            }
        }

        public MemberLevelViewModel MembershipLevel
        {
            get { return membershipLevel; }
            set
            {
                if (Equals(membershipLevel, value)) return;
                membershipLevel = value;
                RaisePropertyChanged(nameof(MembershipLevel));
            }
        }

        public AnalyticsDelegateCommand VerifyAgeCommand
        {
            get { return verifyAgeCommand; }
            set
            {
                if (Equals(verifyAgeCommand, value)) return;
                verifyAgeCommand = value;
                RaisePropertyChanged(nameof(VerifyAgeCommand));
            }
        }

        /// <summary>
        /// Verification-required is checked before rejection, so a profile with both flags sees
        /// only the required popup. With neither flag set, the command does nothing. Profile must
        /// already be set, because it is read without a null check.
        /// </summary>
        private async void VerifyAge()
        {
            if (Profile.IsVerificationRequired)
            {
                await PopupNavigation.Instance.PushAsync(new AgeVerificationRequiredPopupPage());
            }
            else if (Profile.ShowAttemptRejectedOrActionNeeded)
            {
                await PopupNavigation.Instance.PushAsync(new AgeVerificationRejectedPopupPage(Profile.AgeVerificationRejectionReason));
            }
        }
        public AnalyticsDelegateCommand UpdateProfilePictureCommand
        {
            get { return updateProfilePictureCommand; }
            set
            {
                if (Equals(updateProfilePictureCommand, value)) return;
                updateProfilePictureCommand = value;
                RaisePropertyChanged(nameof(UpdateProfilePictureCommand));
            }
        }

        private async void UpdateProfilePicture()
        {
            await Shell.Current.GoToAsync("UpdateProfilePhotoPage");
        }

        public AnalyticsDelegateCommand UserDismissedAgeVerificationApprovedNotificationCommand
        {
            get { return userDismissedAgeVerificationApprovedNotificationCommand; }
            set
            {
                if (Equals(userDismissedAgeVerificationApprovedNotificationCommand, value)) return;
                userDismissedAgeVerificationApprovedNotificationCommand = value;
                RaisePropertyChanged(nameof(UserDismissedAgeVerificationApprovedNotificationCommand));
            }
        }

        /// <summary>
        /// Sets the flag on the current Profile instance and then hands that same instance to the
        /// settings service. Profile's own setter is not called, so no Profile change notification
        /// is raised here.
        /// </summary>
        private void UserDismissedAgeVerificationApprovedNotification()
        {
            Profile.UserDismissedAgeVerificationCompleteNotification = true;
            _settingsService.Profile = Profile;
        }

        private uint animationDuration = 500;
        private int cornerRadius = 25;
        private double collapsedDividerStartX;
        private Thickness? contentMargin;
        private bool isHeaderExpanded;
        private Rectangle collapsedRect;
        private Rectangle expandedRect;
        private bool isHeaderInitialized;
        private AnalyticsDelegateCommand addMoreCommand;
        private AnalyticsDelegateCommand redeemVoucherCommand;
        private ProfileViewModel profile;
        private MemberLevelViewModel membershipLevel;
        private AnalyticsDelegateCommand verifyAgeCommand;
        private AnalyticsDelegateCommand updateProfilePictureCommand;
        private AnalyticsDelegateCommand userDismissedAgeVerificationApprovedNotificationCommand;
        /// <summary>
        /// These three backing fields are typed DelegateCommand but hold AnalyticsDelegateCommand
        /// instances created in the constructor.
        /// </summary>
        private DelegateCommand loyaltyStreakCommand;
        private DelegateCommand balanceConditionsCommand;
        private DelegateCommand membershipConditionsCommand;
        private bool animationRunning;

        public DelegateCommand LoyaltyStreakCommand
        {
            get { return loyaltyStreakCommand; }
            set
            {
                if (Equals(loyaltyStreakCommand, value)) return;
                loyaltyStreakCommand = value;
                RaisePropertyChanged(nameof(LoyaltyStreakCommand));
            }
        }

        /// <summary>
        /// Opens a web overlay popup for a fixed article address, passed through
        /// AddMobileViewQueryString first. BalanceConditions and MembershipConditions below follow
        /// the same pattern with their own addresses.
        /// </summary>
        private async void LoyaltyStreak()
        {
            await PopupNavigation.Instance.PushAsync(new SymeNix.Features.Register.WebOverlayPopupPage("https://cms.vendor.example/articles/loyalty-streak".AddMobileViewQueryString()));
        }

        public DelegateCommand BalanceConditionsCommand
        {
            get { return balanceConditionsCommand; }
            set
            {
                if (Equals(balanceConditionsCommand, value)) return;
                balanceConditionsCommand = value;
                RaisePropertyChanged(nameof(BalanceConditionsCommand));
            }
        }

        private async void BalanceConditions()
        {
            await PopupNavigation.Instance.PushAsync(new SymeNix.Features.Register.WebOverlayPopupPage("https://cms.vendor.example/articles/balance-conditions".AddMobileViewQueryString()));
        }

        public DelegateCommand MembershipConditionsCommand
        {
            get { return membershipConditionsCommand; }
            set
            {
                if (Equals(membershipConditionsCommand, value)) return;
                membershipConditionsCommand = value;
                RaisePropertyChanged(nameof(MembershipConditionsCommand));
            }
        }

        private async void MembershipConditions()
        {
            await PopupNavigation.Instance.PushAsync(new SymeNix.Features.Register.WebOverlayPopupPage("https://cms.vendor.example/articles/membership-conditions".AddMobileViewQueryString()));
        }


        /// <summary>
        /// A bindable flag that is set only from outside this class. Its guarded setter keeps
        /// repeated writes of the same value from re-notifying the view.
        /// </summary>
        public bool AnimationRunning
        {
            get => animationRunning;
            set
            {
                if (animationRunning == value) return;
                animationRunning = value;
                RaisePropertyChanged(nameof(AnimationRunning));
            }
        }
    }





}
