using SymeNix.Constants;
using SymeNix.Features.Home;
using Xamarin.Essentials;
using Xunit;

namespace SymeNix.Tests
{
    /// <summary>Job: start the app (device id, update gate, the first page).</summary>
    [Collection("app")]
    public class StartTests
    {
        [Fact]
        public void VisitorGetsTheHomePageAndTheDeviceIdSurvivesARestart()
        {
            using var app = new RunningApp().Launch();
            app.Screen<HomePage>();
            var deviceId = Preferences.Get(PreferencesKeys.DeviceId, null);
            Assert.False(string.IsNullOrWhiteSpace(deviceId));

            app.Launch().Screen<HomePage>();
            Assert.Equal(deviceId, Preferences.Get(PreferencesKeys.DeviceId, null));
        }
    }
}
