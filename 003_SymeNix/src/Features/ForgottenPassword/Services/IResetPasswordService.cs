/*
 * Requests a password reset for an email address and returns the API's result.
 */
using System.Threading.Tasks;
using SymeNix.Models;

namespace SymeNix.Features.ForgottenPassword.Services
{
    public interface IResetPasswordService
    {
        Task<ApiResponseResetPasswordResult> ResetPassword(string email);
    }
}
