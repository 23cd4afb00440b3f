using SymeNix.Constants;
using SymeNix.Services.DeviceInfo;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(DeviceInfoService))]

namespace SymeNix.Services.DeviceInfo
{
    /// <summary>The device id that App keeps in the preferences, the same across launches.</summary>
    public class DeviceInfoService : IDeviceInfoService
    {
        public string DeviceUniqueId => Preferences.Get(PreferencesKeys.DeviceId, string.Empty);
    }
}
