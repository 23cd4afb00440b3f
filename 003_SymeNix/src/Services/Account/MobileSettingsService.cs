/*
 * Keeps a copy of the mobile settings, seeded from the settings service's stored value when
 * constructed and refreshed from the API by GetMobileSettings. A successful fetch replaces both
 * the in-memory property and the stored copy, so a later construction starts from the latest
 * value. Any other outcome keeps what was there. Callers read MobileSettings after awaiting the
 * refresh.
 */
using System.Threading.Tasks;
using SymeNix.Services.NetworkConnectivity;
using SymeNix.Services.Settings;
using SymeNix.Services.UserInteraction;
using AutoMapper;
using System;
using Xamarin.Essentials;
using SymeNix.Models;

namespace SymeNix.Services.Account
{
    public class MobileSettingsService : IMobileSettingsService
    {

        private readonly ISymeNixClient _apiClient;
        private readonly IMapper _mapper;
        private readonly ISettingsService _settingsService;
        private readonly IConnectivityService _connectivityService;
        private readonly IUserInteractionService _userInteractionService;

        public MobileSettings MobileSettings { get; set; }

        public MobileSettingsService(ISymeNixClient apiClient, 
            ISettingsService settingsService, 
            IConnectivityService connectivityService, 
            IUserInteractionService userInteractionService, 
            IMapper mapper)
        {

            _apiClient = apiClient;
            _settingsService = settingsService;
            _connectivityService = connectivityService;
            _userInteractionService = userInteractionService;
            _mapper = mapper;

            // Starts from the stored value so settings are usable before, or without, a network
            // call; a null here counts as nothing cached in the offline branch below.
            MobileSettings = _settingsService.MobileSettings;

        }

        public async Task GetMobileSettings()
        {

            if (_connectivityService.HasInternetAccess)
            {
                await Task.Run(async () =>
                {
                    try
                    {

                        var settings = await _apiClient.MobileSettingsOperations.GetMobileSettingsAsync();
                        // Any result other than IsSuccess being true leaves the cached settings
                        // untouched and shows no message.
                        if (settings.IsSuccess == true)
                        {

                            MobileSettings = settings.Result;
                            _settingsService.MobileSettings = MobileSettings;

                        }                        

                    }
                    catch (Exception ex)
                    {
                        // The catch runs on the pool thread started by Task.Run, so the error
                        // popup is dispatched to the main thread; the dispatch is not awaited, so
                        // GetMobileSettings can return before the popup appears.
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await _userInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(ex);
                        });
                    }

                });

            }
            else
            {
                // Offline with cached settings stays silent; only having nothing at all to show
                // warrants the popup.
                if (MobileSettings == null)
                {
                    await _userInteractionService.ShowErrorMessagePopupAsync("You must be online in order to retrieve studio information.");
                }
            }

        }

    }
}
