/*
 * Sign-in operations: check whether a user is logged in, log in, change the password, and log out.
 */
using System.Threading.Tasks;
using SymeNix.Models;

namespace SymeNix.Services.Authentication
{
    public interface IAuthenticationService
    {
        Task<bool> IsUserLoggedIn();

        Task<ApiResponseLoginResult> Login(string username, string password);

        Task<ApiResponse> ChangePassword(string currentPassword, string newPassword);

        void Logout();
    }
}
