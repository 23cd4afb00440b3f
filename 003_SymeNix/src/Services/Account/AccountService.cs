/*
 * Keeps the member's profile and saved payment cards. It fetches them through the API client,
 * reshapes the profile for display, and mirrors both into the settings service so the constructor
 * can restore them later. Profile data passes through SetProfile, which UpdateProfileViewModel and
 * UpdateCommunicationPreferences call directly; UpdateProfilePicture and UpdateName reach it by
 * calling UpdateProfileViewModel after a successful request. Methods that check connectivity do
 * nothing when offline and report errors through the user interaction service. The card
 * pass-through methods and the name and PIN methods let errors reach the caller instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SymeNix.Services.SecureSettings;
using AutoMapper;
using SymeNix.Services.Settings;
using SymeNix.Services.NetworkConnectivity;
using SymeNix.Services.UserInteraction;
using System.Net.Http;
using Acr.UserDialogs;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PropertyChanged;
using SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails;
using SymeNix.Common.Enumerations;
using SymeNix.Models;
using Xamarin.Essentials;

namespace SymeNix.Services.Account
{
    /// <summary>
    /// The PropertyChanged attribute weaves change notification into the public setters, so bound
    /// views see new assignments to Profile and SavedCards.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class AccountService : IAccountService
    {
        private readonly ISymeNixClient _apiClient;
        private readonly IMapper _mapper;
        private readonly ISettingsService _settingsService;
        private readonly ISecureSettingsService _secureSettingsService;
        private readonly IConnectivityService _connectivityService;
        private readonly IUserInteractionService _userInteractionService;
        /// <summary>
        /// Both caches are seeded from the settings service in the constructor and written back
        /// there after each successful fetch, so they keep the last known values while offline.
        /// </summary>
        private ProfileViewModel _profile;
        private IEnumerable<CreditCardViewModel> _savedCards;

        public ProfileViewModel Profile
        {
            get => _profile;
            set
            {
                // Object.Equals is true for the same reference, so when SetProfile hands back the
                // instance it changed in place, the assignment is skipped; that object already
                // holds the new values.
                if (Equals(_profile, value))
                {
                    return;
                }

                _profile = value;
            }
        }


        public AccountService(ISymeNixClient apiClient, ISettingsService settingsService, IConnectivityService connectivityService,
            IUserInteractionService userInteractionService, ISecureSettingsService secureSettingsService, IMapper mapper)
        {
            _apiClient = apiClient;
            _settingsService = settingsService;
            _secureSettingsService = secureSettingsService;
            _connectivityService = connectivityService;
            _userInteractionService = userInteractionService;
            _mapper = mapper;
            // Seeding from settings lets callers read the stored profile and cards before any
            // network request; SetProfile later maps onto this same profile instance when it is
            // not null.
            Profile = _settingsService.Profile;
            SavedCards = settingsService.SavedCards;
        }

        public IEnumerable<CreditCardViewModel> SavedCards
        {
            get => _savedCards;
            set
            {
                if (Equals(SavedCards, value))
                {
                    return;
                }

                _savedCards = value;
            }
        }

        /// <summary>
        /// Updated the profile view model
        /// </summary>
        public async Task UpdateProfileViewModel()
        {
            // Guest profiles are never refreshed, and when offline the method also returns,
            // leaving the cached profile as it was.
            if (Profile.IsGuest)
            {
                return;
            }
            else if (_connectivityService.HasInternetAccess)
            {
                // The fetch runs on a thread-pool thread and is awaited, so the caller resumes
                // only after SetProfile has stored the profile or the error popup was requested.
                await Task.Run(async () =>
                {
                    try
                    {
                        var profileResponse = await _apiClient.Account.GetProfileAsync();
                        if (profileResponse.IsSuccess == true)
                        {
                            await SetProfile(profileResponse.Result);
                        }
                        else
                        {
                            await _userInteractionService.ShowErrorMessagePopupAsync(
                           "We were unable to retrieve your profile details. The displayed details may not reflect recent changes.");
                        }
                    }
                    catch (Exception ex)
                    {
                        // The popup is queued to the main thread and not awaited, so it may show
                        // after this method returns; the exception never reaches the caller.
                        MainThread.BeginInvokeOnMainThread(
                        async () =>
                        {
                            await _userInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(ex);
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Updates the profile picture of the member
        /// </summary>
        /// <param name="profilePicture"></param>
        public async Task<ApiResponse> UpdateProfilePicture(byte[] profilePicture)
        {
            // This fresh response is returned as is for guests, when offline, or when the API call
            // throws before assigning response.
            var response = new ApiResponse();
            if (Profile.IsGuest)
            {
                return response;
            }
            else if (_connectivityService.HasInternetAccess)
            {
                try
                {
                    response = await _apiClient.Account.UpdateProfilePictureAsync(profilePicture);
                    // A successful upload is followed by UpdateProfileViewModel, a second request
                    // that re-reads and stores the whole profile.
                    if (response.IsSuccess == true)
                    {
                        // On updating the profile with new profile picture
                        // Call the public method
                        await UpdateProfileViewModel();
 
                    }
                    else
                    {
                        await _userInteractionService.ShowErrorMessagePopupAsync(
                                "There was an error updating your account photo.");
                    }
                }
                catch (Exception ex)
                {
                    MainThread.BeginInvokeOnMainThread(
                        async () =>
                        {
                            await _userInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(ex);
                        });
                }
            }
            return response;
        }

        /// <summary>
        /// Update the communication preferences of the user
        /// </summary>
        /// <param name="isEmailOptIn">Is email opt in</param>
        /// <param name="isSmsOptIn">Is sms opt in</param>
        /// <returns>Indication of success</returns>
        public async Task<bool> UpdateCommunicationPreferences(bool isEmailOptIn, bool isSmsOptIn)
        {
            if (_connectivityService.HasInternetAccess)
            {
                try
                {
                    // Unlike the picture update, this response carries profile data, so SetProfile
                    // maps it directly with no second request.
                    var response = await _apiClient.Account.UpdateCommunicationPreferencesAsync(new UpdateCommunicationPreferencesPayload
                    {
                        IsEmailOptIn = isEmailOptIn,
                        IsSmsOptIn = isSmsOptIn
                    });
                    if (response.IsSuccess == true)
                    {
                        await SetProfile(response.Result);
                    }

                    // Gives the server's verdict; false also comes back when offline or when the
                    // call throws.
                    return response.IsSuccess.Value;
                }
                catch (Exception ex)
                {
                    MainThread.BeginInvokeOnMainThread(
                    async () =>
                    {
                        await _userInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(ex);
                    });
                }
            }

            return false;
        }

        /// <summary>
        /// Manage the personal profile data stored in local storage
        /// </summary>
        /// <param name="profile">The update profile</param>
        private async Task SetProfile(GetProfileResult profile)
        {
            // The account secret goes to secure storage, apart from the profile copy kept in
            // ordinary settings.
            await _secureSettingsService.SetAccountSecret(profile.AccountSecret);

            // Mapping onto the existing instance keeps the same object other code may hold; a new
            // model is made only when no profile is cached.
            var profileFromSettings = Profile ?? new ProfileViewModel();
            _mapper.Map(profile, profileFromSettings);
            profileFromSettings.LastUpdated = DateTime.UtcNow;
            // Stars are rebuilt from the streak on every refresh, and their images follow star
            // order: gold for earned stars, grey for the rest.
            profileFromSettings.MemberStars = CalculateStars(profile.TanningStreak);
            profileFromSettings.MemberStarsImage = profileFromSettings.MemberStars.OrderBy(x => x.StarNumber).Select(
                x => x.Gold == true ? "GoldStar.png" : "GreyStar.png").ToList();

            // A level ID of 0 shows as Black; any other ID is cast to MemberLevel and its
            // description used, which is null when no member has that value.
            profileFromSettings.MemberLevelImage = profile.MembershipLevelID == 0 ? GetEnumDescription(MemberLevel.Black) 
                : GetEnumDescription((MemberLevel)profile.MembershipLevelID);

            // Likewise a streak of 0 picks Streak0, and any other streak is cast straight to
            // MemberLevelMessages, so each message depends on a member whose value equals that
            // streak count.
            profileFromSettings.MemberLevelMessage = profile.TanningStreak == 0 ? GetEnumDescription(MemberLevelMessages.Streak0)
                : GetEnumDescription((MemberLevelMessages)profile.TanningStreak);

            // Same zero-to-Black rule, but this uses the upper-cased member name rather than its
            // description.
            profileFromSettings.MembershipLevelString = profile.MembershipLevelID == 0 ? Enum.GetName(typeof(MemberLevel), MemberLevel.Black).ToString().ToUpper() 
                : Enum.GetName(typeof(MemberLevel), profile.MembershipLevelID).ToString().ToUpper();

            // A progress of 0 yields 1 and each unit adds 200, so a progress of 1 yields 201.
            profileFromSettings.ProgressBar = 200 * profile.MemberLevelProgress + 1;

            // Settings are written before Profile is assigned, so the stored copy is current once
            // the property changes; the constructor reads it back on the next start.
            _settingsService.Profile = profileFromSettings;
            Profile = profileFromSettings;
        }

        private string GetEnumDescription(System.Enum value)
        {
            try
            {
                // The value's name is looked up as a field. A value with no named member turns
                // into digits, so GetField returns null, and the NullReferenceException this
                // causes is caught below to return null.
                var fi = value.GetType().GetField(value.ToString());

                DescriptionAttribute[] attributes =
                    (DescriptionAttribute[])
                    fi.GetCustomAttributes(
                    typeof(DescriptionAttribute),
                    false);

                // Members without a Description attribute fall back to their name.
                if (attributes != null && attributes.Length > 0)
                    return attributes[0].Description;
                else
                    return value.ToString();

            }
            catch (NullReferenceException)
            {
                return null;
            }
        }

        private List<MemberStars> CalculateStars(int tanningStreak)
        {
            List<MemberStars> memberStars = new List<MemberStars>();

            // Always builds exactly 12 stars numbered 1 to 12, with the first min(streak, 12)
            // gold. A streak of 3 gives gold stars 1 to 3 and grey 4 to 12; 0 or less gives all
            // grey, and 15 gives all gold.
            for (int i = 1; i <= 12; i++)
            {
                if (i <= tanningStreak && tanningStreak != 0)
                {
                    memberStars.Add(new MemberStars
                    {
                        Gold = true,
                        StarNumber = i
                    });
                }
                else
                {
                    memberStars.Add(new MemberStars
                    {
                        Gold = false,
                        StarNumber = i
                    });
                }
            }
            return memberStars;
        }



        /// <summary>
        /// Get Saved card
        /// </summary>
        /// <returns>Indication of success</returns>
        public async Task<IEnumerable<CreditCardViewModel>> GetSavedCards()
        {
            // Offline, or when the fetch fails, the cached list from settings is returned
            // unchanged.
            if (_connectivityService.HasInternetAccess)
            {
                await Task.Run(async () =>
                {
                    try
                    {
                        var creditCards = await _apiClient.Account.GetSavedCardsAsync();
                        if (creditCards.IsSuccess == true)
                        {
                            // Sorting descending on a bool puts true first, so the default card
                            // heads the list.
                            SavedCards = _mapper.Map<IEnumerable<CreditCardViewModel>>(creditCards.Result).OrderByDescending(x => x.IsDefault);
                            _settingsService.SavedCards = SavedCards;
                        }
                        else
                        {
                            await _userInteractionService.ShowErrorMessagePopupAsync(
                            "There was an error retrieving your cards, the displayed list of cards may not be up to date.");
                        }
                    }
                    catch (Exception ex)
                    {
                        MainThread.BeginInvokeOnMainThread(
                        async () =>
                        {
                            await _userInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(ex);
                        });
                    }
                });
            }

            return SavedCards;
        }

        /// <summary>
        /// Post an add card request to the server
        /// </summary>
        /// <param name="cardModel">Card details to be added</param>
        /// <returns>Indication of success</returns>
        public async Task<ApiResponse> SaveCard(CreditCardViewModel cardModel)
        {
            // The card calls go straight to the API client, with no connectivity check or popup,
            // so exceptions reach the caller. SavedCards stays unchanged until GetSavedCards runs
            // again.
            return await _apiClient.Account.AddCardAsync(_mapper.Map<CreditCardDetails>(cardModel));
        }

        /// <summary>
        /// Post a remove card request to the server
        /// </summary>
        /// <param name="cardId">Id of the card to be removed</param>
        /// <returns>Indication of success</returns>
        public async Task<ApiResponse> DeleteCard(Guid cardId)
        {
            return await _apiClient.Account.RemoveCardAsync(cardId);
        }

        /// <summary>
        /// Post a default card preference request to the server
        /// </summary>
        /// <param name="cardId">Id of the card</param>
        /// <param name="isDefault">Whether the card is the default one</param>
        /// <returns>Indication of success</returns>
        public async Task<ApiResponse> SetDefaultCardPreference(Guid cardId, bool isDefault)
        {
            return await _apiClient.Account.SetDefaultCardPreferenceAsync(cardId, isDefault);
        }

        /// <summary>
        /// Update the name of the user
        /// </summary>
        /// <param name="firstName">First name</param>
        /// <param name="lastName">Last name</param>
        public async Task UpdateName(string firstName, string lastName)
        {
            // A refusal stops here, so the caller does not report the change as made.
            var response = await _apiClient.Account.UpdateNameAsync(firstName, lastName);
            if (response.IsSuccess != true) throw new InvalidOperationException(response.ErrorMessage);
            // After a successful rename, the whole profile is re-read so the cached profile and
            // settings follow the server.
            await UpdateProfileViewModel();
        }

        /// <summary>
        /// Update the pin number
        /// </summary>
        /// <param name="newPinNumber">New updating pin number</param>
        public async Task ChangePinNumber(string newPinNumber)
        {
            // No connectivity check; a refusal stops here, so the caller does not report success.
            var response = await _apiClient.Account.UpdatePinNumberAsync(newPinNumber);
            // No profile refresh follows, unlike UpdateName.
            if (response.IsSuccess != true) throw new InvalidOperationException(response.ErrorMessage);
        }
    }
}
