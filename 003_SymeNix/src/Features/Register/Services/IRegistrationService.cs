/*
 * The registration flow's service. It keeps the new account's credentials and details between
 * pages, checks and verifies the email and phone number, creates the account and signs in to it.
 * It also sends email verification, SMS codes and referral messages.
 */
using System.Threading.Tasks;
using SymeNix.Models;
using SymeNix.Features.Register;

namespace SymeNix.Features.Register.Services
{
    public interface IRegistrationService
    {
        /// <summary>
        /// LoginToNewAccount takes no arguments, so it relies on the credentials held in these
        /// properties.
        /// </summary>
        string AccountUsername { get; set; }

        string AccountPassword { get; set; }

        RegistrationDetailsViewModel RegistrationDetails { get; set; }

        Task<bool> IsEmailValid(string email, string phoneNumber);

        Task<bool> IsEmailVerified(string email);

        Task<ApiResponseCreateAccountResult> CreateAccount(RegistrationDetailsViewModel registrationDetails);

        Task<ApiResponseLoginResult> LoginToNewAccount();

        Task<ApiResponseSendSmsVerificationResult> SendVerificationCode(string phoneNumber, bool promptForLoginIfAlreadyRegistered = true);

        Task<ApiResponseVerifySmsCodeResult> VerifySmsCode(string phoneNumber, string code);

        /// <summary>
        /// Verifies the code like VerifySmsCode, but for a change of the account's phone number.
        /// </summary>
        Task<ApiResponseVerifySmsCodeResult> VerifySmsCodeAndChangeNumber(string phoneNumber, string code);

        Task<ApiResponse> UpdateEmailAddress(string oldEmailAddress, string newEmailAddress, string password);

        Task SendEmailVerification(string emailAddress);

        Task<ApiResponseSendSmsReferAFriendResult> ReferAFriendSendSMS(string refereeMobileNumber);
    }
}
