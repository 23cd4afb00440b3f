/*
 * Holds the app's mobile settings and fetches them asynchronously.
 */
using System.Threading.Tasks;
using SymeNix.Models;

namespace SymeNix.Services.Account
{
    public interface IMobileSettingsService
    {
        MobileSettings MobileSettings { get; set; }

        Task GetMobileSettings();
    }
}
