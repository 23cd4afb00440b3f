/*
 * Holds the studio list and finds the closest studios, either by postcode as an API response or by
 * latitude and longitude as a list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SymeNix.Models;

namespace SymeNix.Services.Account
{
    public interface IStudioService
    {
        IEnumerable<StudioSummary> Studios { get; set; }

        Task GetStudios();

        Task<ApiResponseListStudioSummary> GetClosestStudiosByPostcode(string postcode);

        Task<IEnumerable<StudioSummary>> GetClosestStudiosByLatLng(double lat, double lng);
    }
}
