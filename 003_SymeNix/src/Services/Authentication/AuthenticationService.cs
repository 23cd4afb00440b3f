/*
 * Logs users in and out and changes passwords through the API client. A successful login stores
 * the returned API key, user id and account secret. IsUserLoggedIn then reports true, because the
 * cached key is now of User type. Logout resets the profile, drops the cached key and clears both
 * settings stores, so the next key lookup falls back to the System key.
 */
using SymeNix.Models;
using SymeNix.Services.Account;
using SymeNix.Services.DeviceInfo;
using SymeNix.Services.SecureSettings;
using SymeNix.Services.Settings;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SymeNix.Services.Authentication
{
    public class AuthenticationService : IAuthenticationService
    {
        private readonly ISecureSettingsService _secureSettingsService;
        private readonly IApiKeyService _apiKeyService;
        private readonly ISettingsService _settingsService;
        private readonly ISymeNixClient _symeNixApi;
        private readonly IDeviceInfoService _deviceInfo;

        public AuthenticationService(
            ISecureSettingsService secureSettingsService,
            ISettingsService settingsService,
            IApiKeyService apiKeyService,
            ISymeNixClient symeNixApi)
        {
            _settingsService = settingsService;
            _symeNixApi = symeNixApi;
            _secureSettingsService = secureSettingsService;
            _apiKeyService = apiKeyService;
            // The device id sent with each login comes from the platform implementation resolved
            // through the Xamarin.Forms DependencyService, not from the constructor.
            _deviceInfo = DependencyService.Get<IDeviceInfoService>();
        }

        public async Task<bool> IsUserLoggedIn()
        {
            var apiKey = await _apiKeyService.GetApiKey();
            // A System key means no user key was cached or stored, so the user counts as logged
            // out.
            return apiKey.Type == ApiKeyType.User;
        }

        public async Task<ApiResponseLoginResult> Login(string username, string password)
        {
            var loginPayload = new LoginPayload
            {
                Username = username,
                Password = password,
                DeviceId = _deviceInfo.DeviceUniqueId
            };

            var response = await _symeNixApi.Authentication.LoginAsync(loginPayload);

            // On failure nothing is stored, and the response goes back unchanged for the caller to
            // inspect.
            if (response.IsSuccess == true)
            {
                await _apiKeyService.SetApiKey(response.Result.ApiKey);
                // The id is stored as text, and GetAccountId parses it back with long.TryParse.
                await _secureSettingsService.SetAccountId(response.Result.UserId.ToString());
                await _secureSettingsService.SetAccountSecret(response.Result.AccountSecret);
            }

            return response;
        }

        public async Task<ApiResponse> ChangePassword(string currentPassword, string newPassword)
        {
            var changePasswordDetails = new ChangePasswordPayload
            {
                CurrentPassword = currentPassword,
                NewPassword = newPassword
            };

            return await _symeNixApi.Authentication.ChangePasswordAsync(changePasswordDetails);
        }

        public void Logout()
        {
            // Clear profile
            _settingsService.Profile = new ProfileViewModel();

            // Clear user auth details from memory
            _apiKeyService.ClearApiKey();

            // Clear user details from secure storage
            _secureSettingsService.Clear();

            // This runs after the secure storage wipe, so the plain settings are cleared last.
            _settingsService.Clear();
        }
    }
}
