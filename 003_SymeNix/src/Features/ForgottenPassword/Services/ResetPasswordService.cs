/*
 * Wraps an email address in a reset-password payload and sends it through the API client's
 * authentication endpoint, returning the API response unchanged for the caller to interpret.
 */
using AutoMapper;
using SymeNix.Services;
using SymeNix.Models;
using System.Net.Http;
using System.Threading.Tasks;

namespace SymeNix.Features.ForgottenPassword.Services
{
    public class ResetPasswordService : IResetPasswordService
    {
        private readonly ISymeNixClient _apiClient;
        private readonly IMapper _mapper;
        public ResetPasswordService(ISymeNixClient apiClient,
            IMapper mapper)
        {
            _apiClient = apiClient;
            _mapper = mapper;
        }
        #region Implementation of IResetPasswordService
        public async Task<ApiResponseResetPasswordResult> ResetPassword(string email)
        {
            // Trimming matches the trimmed form the view model validated; email must be non-null
            // because Trim is called on it directly.
            var request = new ResetPasswordPayload
            {
                Email = email.Trim(),
            };
            return await _apiClient.Authentication.ResetPasswordAsync(request);
        }
        #endregion
    }
}
