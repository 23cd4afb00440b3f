/*
 * Keys are either a system key or a user key; the service gets, sets and clears the stored one.
 */
using System.Threading.Tasks;

namespace SymeNix.Services.Authentication
{
    public enum ApiKeyType
    {
        System,
        User
    }

    public interface IApiKeyService
    {
        Task<ApiKey> GetApiKey();

        Task SetApiKey(string apiKey);

        void ClearApiKey();
    }
}
