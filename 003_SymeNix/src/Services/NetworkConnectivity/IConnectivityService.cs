/*
 * Reports whether the device currently has internet access.
 */
namespace SymeNix.Services.NetworkConnectivity
{
    public interface IConnectivityService
    {
        bool HasInternetAccess { get; }
    }
}
