/*
 * Gives a device identifier that stays the same across launches.
 */
namespace SymeNix.Services.DeviceInfo
{
    public interface IDeviceInfoService
    {
        string DeviceUniqueId { get; }
    }
}
