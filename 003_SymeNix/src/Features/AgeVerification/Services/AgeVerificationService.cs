/*
 * Keeps the shared age verification attempt that the capture pages fill in and sends it to the
 * account API. ClearAttempt resets it after an upload has succeeded.
 */
using System.Threading.Tasks;

using AutoMapper;

using SymeNix.Extensions.Types;
using SymeNix.Models;

namespace SymeNix.Features.AgeVerification.Services
{
    public class AgeVerificationService : IAgeVerificationService
    {
        private readonly ISymeNixClient _apiClient;
        private readonly IMapper _mapper;

        public bool RequestCameraPermissions { get; set; }

        public AgeVerificationAttempt AgeVerificationAttempt { get; set; } = new AgeVerificationAttempt();

        public AgeVerificationService(ISymeNixClient apiClient, IMapper mapper)
        {
            _apiClient = apiClient;
            _mapper = mapper;
        }

        public async Task<ApiResponse> CreateAgeVerificationAttempt()
        {
            var payload = _mapper.Map<AgeVerificationAttemptPayload>(AgeVerificationAttempt);

            // The attempt stores only a file path for the video, so its bytes are read here and
            // set on the payload after mapping.
            payload.Video = AgeVerificationAttempt.VideoPath.GetBytesFromFile();

            var response = await _apiClient.Account.VerifyAgeAsync(payload);

            return response;
        }

        public void ClearAttempt()
        {
            // The file is removed before the object is replaced, while its path can still be
            // reached.
            AgeVerificationAttempt.VideoPath.DeleteFile();

            AgeVerificationAttempt = new AgeVerificationAttempt();
        }
    }
}
