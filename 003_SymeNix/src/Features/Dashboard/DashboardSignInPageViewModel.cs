/*
 * Shows a rotating sign-in QR code and a PIN that can be revealed for the dashboard user. When the
 * page appears, it makes sure a device id of at least six characters is stored in preferences. It
 * then builds one QRCodeModel from the account id, the account secret and the last six characters
 * of that id. A timer stamps the current UTC time onto the model on each tick and publishes a
 * fresh code. When the page disappears, the shown flag is cleared and the timer is disposed, but
 * the model is kept for later appearances.
 */
using SymeNix.Commands;
using SymeNix.Common.Config;
using SymeNix.Common.ViewModels;
using SymeNix.Constants;
using SymeNix.Services.SecureSettings;
using SymeNix.Services.UserInteraction;
using Prism.Navigation;
using System;
using System.Threading;
using Xamarin.Essentials;

namespace SymeNix.Features.Dashboard
{
    public class DashboardSignInPageViewModel : ViewModelBase
    {
        private QRCodeModel _qrCodeModel;
        private Timer _timer;
        /// <summary>
        /// True between PageAppearing and PageDisappearing, so it records whether the page is
        /// currently on screen.
        /// </summary>
        private bool _isShown;
        private readonly ISecureSettingsService _secureSettingsService;
        private DashboardShellViewModel _dashboard;
        public DashboardShellViewModel Dashboard
        {
            get => _dashboard;
            set => SetProperty(ref _dashboard, value);
        }

        private string _qrCode;
        public string QRCode
        {
            get => _qrCode;
            set => SetProperty(ref _qrCode, value);
        }

        private bool _hidePIN;
        public bool HidePIN
        {
            get => _hidePIN;
            set => SetProperty(ref _hidePIN, value);
        }

        private string _pin;
        public string PIN
        {
            get => _pin;
            set => SetProperty(ref _pin, value);
        }

        private readonly string _maskedPIN = "****";

        public DashboardSignInPageViewModel(
            DashboardShellViewModel dashboardShellViewModel,
            ISecureSettingsService secureSettingsService,
            INavigationService navigationService,
            IUserInteractionService userInteractionService) : base(navigationService, userInteractionService)
        {
            Title = "Login";

            _secureSettingsService = secureSettingsService;

            Dashboard = dashboardShellViewModel;

            PageAppearingCommand = new AnalyticsDelegateCommand(PageAppearing);
            PageDisappearingCommand = new AnalyticsDelegateCommand(PageDisappearing);
            TogglePINCommand = new AnalyticsDelegateCommand(TogglePIN);
        }

        private AnalyticsDelegateCommand _pageAppearingCommand;
        public AnalyticsDelegateCommand PageAppearingCommand
        {
            get => _pageAppearingCommand;
            set => SetProperty(ref _pageAppearingCommand, value);
        }

        public async void PageAppearing()
        {
            _isShown = true;
            HidePIN = true;
            PIN = _maskedPIN;

            var deviceIdFull = Preferences.Get(PreferencesKeys.DeviceId, string.Empty);

            // A blank id, or one shorter than six characters, is replaced by a new GUID string of
            // 36 characters, so the Substring below always has six characters to take.
            if (string.IsNullOrWhiteSpace(deviceIdFull) || deviceIdFull.Length < 6)
            {
                var deviceId = Guid.NewGuid().ToString();
                Preferences.Set(PreferencesKeys.DeviceId, deviceId);
                deviceIdFull = deviceId;
            }

            if (_qrCodeModel == null)
            {
                // The model is built only on the first appearance, and the awaited account id and
                // secret are read that once and reused. For a 36-character GUID the DeviceId is
                // Substring(30, 6), which is its final six characters.
                _qrCodeModel = new QRCodeModel()
                {
                    Version = ZaltedexConfig.QRCodeVersion,
                    AccountId = await _secureSettingsService.GetAccountId(),
                    AccountSecret = await _secureSettingsService.GetAccountSecret(),
                    DeviceId = deviceIdFull.Substring(deviceIdFull.Length - 6, 6),
                };
            }

            // A page left while the account values were read starts no timer.
            if (!_isShown) return;

            // A due time of 0 produces the first code at once, and later codes follow every
            // rotation period on a thread-pool thread.
            _timer = new Timer(UpdateQRCode, null, 0, ZaltedexConfig.QRCodeRotationPeriodInMs);
        }

        private void UpdateQRCode(object state)
        {
            // A new timestamp on each tick gives each code a different time part and hash.
            _qrCodeModel.Timestamp = DateTime.UtcNow;
            var accountCode = _qrCodeModel.GenerateCode();

            // GenerateCode returns null when a required value such as the account id or secret is
            // missing. The timer is then stopped, and QRCode keeps whatever value it last had.
            if (string.IsNullOrEmpty(accountCode))
            {
                EndTimer();
            }
            else
            {
                // Timer callback is executed on a thread pool so the QRCode property must be set on the main thread.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    QRCode = accountCode;
                });
            }
        }

        private AnalyticsDelegateCommand _pageDisappearingCommand;
        public AnalyticsDelegateCommand PageDisappearingCommand
        {
            get => _pageDisappearingCommand;
            set => SetProperty(ref _pageDisappearingCommand, value);
        }

        public void PageDisappearing()
        {
            _isShown = false;
            // Only HidePIN is reset here; PageAppearing puts the masked PIN back, so a revealed
            // PIN is hidden again on the next visit.
            HidePIN = true;
            EndTimer();
        }

        private void EndTimer()
        {
            // The null-conditional lets this run when no timer was started or UpdateQRCode has
            // already ended it.
            _timer?.Dispose();
            _timer = null;
        }

        private AnalyticsDelegateCommand _togglePINCommand;
        public AnalyticsDelegateCommand TogglePINCommand
        {
            get => _togglePINCommand;
            set => SetProperty(ref _togglePINCommand, value);
        }

        private void TogglePIN()
        {
            HidePIN = !HidePIN;
            // When HidePIN was false, toggling makes it true and PIN becomes "****". When it was
            // true, it becomes false and the PIN is read from Dashboard.Profile, which must be set
            // by then.
            PIN = HidePIN ? _maskedPIN : Dashboard.Profile.PIN;
        }
    }
}
