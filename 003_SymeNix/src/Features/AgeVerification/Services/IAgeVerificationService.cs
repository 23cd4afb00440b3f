/*
 * Holds the current age verification attempt, creates a new one returning an ApiResponse, and
 * clears it.
 */
using System.Threading.Tasks;
using SymeNix.Models;

namespace SymeNix.Features.AgeVerification.Services
{
    public interface IAgeVerificationService
    {
        AgeVerificationAttempt AgeVerificationAttempt { get; set; }

        Task<ApiResponse> CreateAgeVerificationAttempt();

        void ClearAttempt();
    }
}
