/*
 * Reports network state from Xamarin.Essentials. Internet counts only when access is full, and
 * WiFi counts whenever a WiFi profile is active.
 */
using System.Linq;
using Xamarin.Essentials;

namespace SymeNix.Services.NetworkConnectivity
{
    public class ConnectivityService : IConnectivityService
    {
        public bool HasInternetAccess =>
            Connectivity.NetworkAccess == NetworkAccess.Internet;

        public bool HasWifiAccess =>
            Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi);
    }
}
