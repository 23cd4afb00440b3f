/*
 * Account operations for the signed-in member: the held profile and its refresh, the profile
 * picture, communication preferences, name and PIN changes, and saved payment cards identified by
 * Guid.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails;
using SymeNix.Models;

namespace SymeNix.Services.Account
{
    public interface IAccountService
    {
        ProfileViewModel Profile { get; set; }

        Task UpdateProfileViewModel();

        Task<ApiResponse> UpdateProfilePicture(byte[] profilePicture);

        Task<bool> UpdateCommunicationPreferences(bool isEmailOptIn, bool isSmsOptIn);

        Task<IEnumerable<CreditCardViewModel>> GetSavedCards();

        Task<ApiResponse> SaveCard(CreditCardViewModel cardModel);

        Task<ApiResponse> DeleteCard(Guid cardId);

        Task<ApiResponse> SetDefaultCardPreference(Guid cardId, bool isDefault);

        Task UpdateName(string firstName, string lastName);

        Task ChangePinNumber(string newPinNumber);
    }
}
