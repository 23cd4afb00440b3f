/*
 * Holds the API key sent to the server and caches it in memory. ApiKeyService reads it from secure
 * settings once, and keeps it until ClearApiKey resets it or SetApiKey replaces it.
 */
using SymeNix.Services.SecureSettings;
using System.Threading.Tasks;

namespace SymeNix.Services.Authentication
{
    public class ApiKey
    {
        public ApiKey(ApiKeyType apiKeyType, string key)
        {
            Type = apiKeyType;
            Key = key;
        }

        public string Key { get; set; }

        public ApiKeyType Type { get; set; }
    }

    public class ApiKeyService : IApiKeyService
    {
        private readonly ISecureSettingsService _secureSettingsService;

        private ApiKey _apiKey;

        public ApiKeyService(ISecureSettingsService secureSettingsService)
        {
            _secureSettingsService = secureSettingsService;
        }

        public async Task<ApiKey> GetApiKey()
        {
            // The first call awaits secure storage. Later calls return the cached key, even when
            // that is the System fallback key.
            return _apiKey ?? (_apiKey = await _secureSettingsService.GetApiKey());
        }

        public void ClearApiKey()
        {
            _apiKey = null;
        }

        public async Task SetApiKey(string apiKey)
        {
            if (string.IsNullOrEmpty(apiKey)) return;
            // The in-memory key is updated before the write. If the storage write fails silently,
            // the key still lasts for this session.
            _apiKey = new ApiKey(ApiKeyType.User, apiKey);
            await _secureSettingsService.SetApiKey(apiKey);
        }
    }
}
