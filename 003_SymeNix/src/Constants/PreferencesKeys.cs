/*
 * Exposes a single fixed string through the getter-only DeviceId property.
 */
namespace SymeNix.Constants
{
    public static class PreferencesKeys
     {
         public static string DeviceId => "zaltedexDeviceId";
    }
}
