/*
 * Adds the current API key as a header to every request that passes through this handler, then
 * hands the request down the handler chain.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace SymeNix.Services.Authentication.DelegatingHandlers
{
    public class PskHeaderInjector : DelegatingHandler
    {
        private readonly string _headerName;
        private readonly IApiKeyService _keyService;

        public PskHeaderInjector(IApiKeyService apiKeyService, string headerName = "apiKey")
        {
            _keyService = apiKeyService;
            _headerName = headerName;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            // The key service caches the key, so only the first request may read secure storage.
            // Before login this sends the System key.
            var apiKey = await _keyService.GetApiKey();
            request.Headers.Add(_headerName, apiKey.Key);

            return await base.SendAsync(request, cancellationToken);
        }
    }
}
