/*
 * Checks that settings and API keys stored on the device survive a restart, modelled as new
 * service instances that read the stored data back. xUnit builds a new test class for each test,
 * so the constructor points the device folder at a per-process temp directory before every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SymeNix.Models;
using SymeNix.Services.Account;
using SymeNix.Services.Authentication;
using SymeNix.Services.SecureSettings;
using SymeNix.Services.Settings;
using Xunit;

namespace SymeNix.Tests
{
    /// <summary>What the app keeps on the device must survive a restart: new service instances read it back.</summary>
    public class DeviceStorageTests
    {
        public DeviceStorageTests()
        {
            Environment.SetEnvironmentVariable("SYMENIX_DEVICE_DIR", Path.Combine(Path.GetTempPath(), "symenix-tests-" + Environment.ProcessId));
        }

        [Fact]
        public void SettingsCacheSurvivesRestartUntilCleared()
        {
            // The instance is discarded at once. Setting the properties is enough for a new
            // SettingsService to read them back.
            new SettingsService
            {
                Profile = new ProfileViewModel { FirstName = "Ann" },
                Offers = new List<Offer> { new Offer { OfferId = 7 } },
            };

            var restarted = new SettingsService();
            Assert.Equal("Ann", restarted.Profile.FirstName);
            Assert.Equal(7, restarted.Offers.Single().OfferId);

            // After Clear, Offers comes back empty and Profile is a fresh object with a null name,
            // rather than null.
            restarted.Clear();
            Assert.Empty(new SettingsService().Offers);
            Assert.Null(new SettingsService().Profile.FirstName);
        }

        [Fact]
        public async Task UserKeySurvivesRestartAndSignOutFallsBackToSystemKey()
        {
            await new ApiKeyService(new SecureSettingsService()).SetApiKey("user-key");

            var restarted = new ApiKeyService(new SecureSettingsService());
            var key = await restarted.GetApiKey();
            Assert.Equal((ApiKeyType.User, "user-key"), (key.Type, key.Key));

            // Both the secure store and the key service are cleared. GetApiKey then falls back to
            // a System key.
            new SecureSettingsService().Clear();
            restarted.ClearApiKey();
            Assert.Equal(ApiKeyType.System, (await restarted.GetApiKey()).Type);
        }
    }
}
