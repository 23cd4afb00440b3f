/*
 * Holds the list of studio summaries, seeded from the settings service and refreshed from the API,
 * and answers nearest-studio queries. GetStudios refreshes the cache: an online fetch replaces
 * both the property and the stored list on success, and failures surface as popups. Postcode
 * lookups go straight to the API. Coordinate lookups work over the cached list, calling GetStudios
 * first when it is empty, and rank studios by straight-line distance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SymeNix.Services.NetworkConnectivity;
using SymeNix.Services.Settings;
using SymeNix.Services.UserInteraction;
using AutoMapper;
using System;
using Xamarin.Essentials;
using Location = Xamarin.Essentials.Location;
using SymeNix.Models;
using Newtonsoft.Json;
using System.Net.Http;

namespace SymeNix.Services.Account
{
    public class StudioService : IStudioService
    {

        private readonly ISymeNixClient _apiClient;
        private readonly IMapper _mapper;
        private readonly ISettingsService _settingsService;
        private readonly IConnectivityService _connectivityService;
        private readonly IUserInteractionService _userInteractionService;

        public IEnumerable<StudioSummary> Studios { get; set; }

        public StudioService(ISymeNixClient apiClient, 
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

            Studios = _settingsService.Studios;

        }

        public async Task GetStudios()
        {

            if (_connectivityService.HasInternetAccess)
            {
                await Task.Run(async () =>
                {
                    try
                    {

                        var studios = await _apiClient.Studio.GetStudiosAsync();
                        if (studios.IsSuccess == true)
                        {

                            Studios = studios.Result;
                            _settingsService.Studios = Studios;

                        }
                        else
                        {
                            // A failed response keeps the previous list, which is why the message
                            // warns that the details may be out of date.
                            await _userInteractionService.ShowErrorMessagePopupAsync("We were unable to retrieve studio details. The displayed details may not reflect recent changes.");
                        }

                    }
                    catch (Exception ex)
                    {
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await _userInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(ex);
                        });
                    }

                });

            }
            else
            {
                // Offline, the popup appears only when there is no cached list to fall back on.
                if (!Studios.Any())
                {
                    await _userInteractionService.ShowErrorMessagePopupAsync("You must be online in order to retrieve studio information.");
                }
            }

        }

        public async Task<ApiResponseListStudioSummary> GetClosestStudiosByPostcode(string postcode)
        {

            // No caching or connectivity check here: the API response is returned as it comes, and
            // any exception from the call reaches the caller.
            return await _apiClient.Studio.GetClosestStudiosAsync(postcode);
        }

        public async Task<IEnumerable<StudioSummary>> GetClosestStudiosByLatLng(double lat, double lng)
        {
            Dictionary<StudioSummary, double> studioDistances = new Dictionary<StudioSummary, double>();
            await Task.Run(async () =>
            {

                // GetStudios is awaited so the property is refreshed before filtering; if that
                // fetch fails or the device is offline, Studios stays empty and the method ends up
                // returning null.
                if (!Studios.Any())
                {
                    await GetStudios();
                }

                // Studios missing either coordinate are left out, since the casts to double below
                // need both values.
                var studiosWithSpecifiedLatLng = Studios.Where(x => x.Lat != null && x.Lng != null);
                foreach (var studio in studiosWithSpecifiedLatLng)
                {
                    studioDistances.Add(studio, Location.CalculateDistance(lat, lng, (double)studio.Lat, (double)studio.Lng, DistanceUnits.Miles));

                }

            });

            // Gives the three nearest in ascending distance: with distances of 5, 1.2, 8 and 3
            // miles it yields the studios at 1.2, 3 and 5. Fewer than three located studios are
            // all returned, and none gives null rather than an empty sequence.
            return studioDistances.Any()
                ? studioDistances.OrderBy(x => x.Value).Take(3).Select(s => s.Key)
                : null;


        }



    }
}
