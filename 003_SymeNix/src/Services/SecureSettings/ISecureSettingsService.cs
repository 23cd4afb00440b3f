/*
 * Secure storage for the API key, account secret and account id; each is written as a string and
 * read back as its own type.
 */
using System;
using System.Threading.Tasks;
using SymeNix.Services.Authentication;

namespace SymeNix.Services.SecureSettings
{
    public interface ISecureSettingsService
    {
        Task SetApiKey(string value);

        Task<ApiKey> GetApiKey();

        Task SetAccountSecret(string value);

        Task<Guid?> GetAccountSecret();

        Task SetAccountId(string value);

        Task<long?> GetAccountId();

        void Clear();
    }
}
