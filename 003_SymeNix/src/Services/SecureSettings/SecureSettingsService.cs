/*
 * Keeps the API key, account id and account secret in platform secure storage. Each setter's own
 * name becomes its storage key. Each getter reads its setter's name through nameof, so the two
 * share one entry, and parses the text back into its type. Storage errors are swallowed.
 */
using SymeNix.Services.Authentication;
using SymeNix.Common.Config;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SymeNix.Services.SecureSettings
{
    public class SecureSettingsService : ISecureSettingsService
    {
        public async Task SetApiKey(string value)
        {
            await SaveSecureSetting(value);
        }

        public async Task<ApiKey> GetApiKey()
        {
            // A missing value or a failed read yields the System key from config, so callers
            // always receive a key.
            var apiKey = await GetSecureSetting(nameof(SetApiKey));
            return string.IsNullOrEmpty(apiKey)
                ? new ApiKey(ApiKeyType.System, ZaltedexConfig.SystemApiKey)
                : new ApiKey(ApiKeyType.User, apiKey);
        }

        public async Task SetAccountSecret(string value)
        {
            await SaveSecureSetting(value);
        }

        public async Task<Guid?> GetAccountSecret()
        {
            var secret = await GetSecureSetting(nameof(SetAccountSecret));
            // Returns null when the value is missing or is not a valid Guid.
            if (!Guid.TryParse(secret, out var guid)) return null;
            return guid;
        }

        public async Task SetAccountId(string value)
        {
            await SaveSecureSetting(value);
        }

        public async Task<long?> GetAccountId()
        {
            var accountId = await GetSecureSetting(nameof(SetAccountId));
            if (!long.TryParse(accountId, out var id)) return null;
            return id;
        }

        public void Clear()
        {
            // Removes every entry the app holds in secure storage, not only these three settings.
            SecureStorage.RemoveAll();
        }

        /// <summary>
        /// A failed read returns null, the same result as a missing entry.
        /// </summary>
        private static async Task<string> GetSecureSetting([CallerMemberName] string key = null)
        {
            try
            {
                return await SecureStorage.GetAsync(key);
            }
            catch (Exception)
            {
                // Possible that device doesn't support secure storage on device.
            }

            return null;
        }

        /// <summary>
        /// CallerMemberName fills in the key, so a call from SetApiKey saves under "SetApiKey". A
        /// failed write is dropped without notice.
        /// </summary>
        private async Task SaveSecureSetting(string value, [CallerMemberName] string key = null)
        {
            try
            {
                await SecureStorage.SetAsync(key, value);
            }
            catch (Exception)
            {
                // Possible that device doesn't support secure storage on device.
            }
        }
    }
}
