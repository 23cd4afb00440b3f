using System.Threading.Tasks;
using SymeNix.Droid;
using SymeNix.Services.PushNotifications;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(PushNotificationsService))]

namespace SymeNix.Droid
{
    /// <summary>
    /// Android delivers notifications without asking first, so the app is always registered; the
    /// member turns them off in the app's system settings.
    /// </summary>
    public class PushNotificationsService : IPushNotificationsService
    {
        public Task<bool> IsRegisteredAsync() => Task.FromResult(true);

        public Task RegisterForNotifications() => Task.CompletedTask;

        public void OpenSettings() => AppInfo.ShowSettingsUI();
    }
}
