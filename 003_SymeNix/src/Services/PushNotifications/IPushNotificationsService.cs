/*
 * Checks and performs push notification registration, and opens the notification settings.
 */
using System.Threading.Tasks;

namespace SymeNix.Services.PushNotifications
{
    public interface IPushNotificationsService
    {
        Task<bool> IsRegisteredAsync();

        Task RegisterForNotifications();

        void OpenSettings();
    }
}
