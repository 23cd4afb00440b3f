/*
 * Checks app start-up through a RunningApp handle: each test builds one in a using block, seeds
 * server state with Post or CreateMember before Launch, and then asserts which page appears. The
 * tests touch process-wide state (Preferences, Connectivity, DeviceActions.Log, environment and
 * the Console streams), so the Collection("app") attribute places them in one xUnit collection,
 * which keeps them from running in parallel. The last test drives the console launcher by swapping
 * Console.In and Console.Out, then restores both in finally.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SymeNix.Constants;
using SymeNix.Features.Dashboard;
using SymeNix.Features.Home;
using Xamarin.Essentials;
using Xunit;

namespace SymeNix.Tests
{
    /// <summary>Job: start the app (device id, update gate, first page), then Back, app links, resume and connectivity.</summary>
    [Collection("app")]
    public class StartTests
    {
        [Fact]
        public void VisitorGetsTheHomePageAndTheDeviceIdSurvivesARestart()
        {
            // The first launch must leave a non-blank device id in Preferences.
            using var app = new RunningApp().Launch();
            app.Screen<HomePage>();
            var deviceId = Preferences.Get(PreferencesKeys.DeviceId, null);
            Assert.False(string.IsNullOrWhiteSpace(deviceId));

            // Relaunching the same app must keep the stored id, which shows it is created once and
            // not on every start.
            app.Launch().Screen<HomePage>();
            Assert.Equal(deviceId, Preferences.Get(PreferencesKeys.DeviceId, null));
        }

        /// <summary>
        /// A minimum of "2" is expected to flag the build as out of date and "1" is not; a value
        /// that is not a number counts as up to date instead of blocking start-up.
        /// </summary>
        [Theory]
        [InlineData("2", true)]
        [InlineData("1", false)]
        [InlineData("not a number", false)]
        public void AppOlderThanTheMinimumVersionAsksForAnUpdate(string androidMinAppVersion, bool outOfDate)
        {
            using var app = new RunningApp();
            // The settings are posted before Launch so the version gate sees them at start.
            app.Post("test/mobile-settings", new { AndroidMinAppVersion = androidMinAppVersion });
            app.Launch();
            if (!outOfDate)
            {
                app.Screen<HomePage>();
                return;
            }
            app.Screen<UpdateNeededPage>();
            app.Tap("App Store");
            // The store tap is checked through the entry it leaves in DeviceActions.Log.
            Assert.True(app.Device.WaitFor(() => DeviceActions.Log.Contains("Launcher.OpenAsync market://details?id=com.zaltedex.symenix")));
            // "Later" dismisses the gate and must reach HomePage, so an old version does not lock
            // the user out.
            app.Tap("Later");
            app.Screen<HomePage>();
        }

        [Fact]
        public void OfflineTheAppCountsAsUpToDate()
        {
            using var app = new RunningApp();
            app.Post("test/mobile-settings", new { AndroidMinAppVersion = "2" });
            // With no network the version check cannot run, so HomePage is expected even though
            // the minimum of "2" flags the build when online.
            Connectivity.SetNetworkAccess(NetworkAccess.None);
            app.Launch().Screen<HomePage>();
        }

        [Fact]
        public void SignedInMemberGetsTheDashboardAndBackLinksResumeAndConnectivityReachIt()
        {
            using var app = new RunningApp();
            app.CreateMember("sam@example.com", "password1", "07700900200");
            // The first launch signs in; the second shows that the session survives a restart and
            // opens straight onto the dashboard.
            app.Launch().SignIn("sam@example.com", "password1");
            app.Launch().Screen<DashboardHomePage>();

            app.Tap("Top up");
            app.Screen<TopUpPage>();
            app.Device.Back();
            app.Screen<DashboardHomePage>();
            app.Tap("Loyalty streak");
            app.Screen<SymeNix.Features.Register.WebOverlayPopupPage>();
            app.Device.Back();
            app.Screen<DashboardHomePage>();

            // A cancel link leaves the dashboard in place, while success links, whether the custom
            // scheme or https with checkoutStatus=success, open the confirmation page.
            app.Device.OpenLink("zaltedex://checkoutstatuscancel");
            app.Screen<DashboardHomePage>();
            app.Device.OpenLink("zaltedex://checkoutstatussuccess");
            app.Screen<CheckOutConfirmationPage>();
            app.Device.Back();
            app.Screen<DashboardHomePage>();
            app.Device.OpenLink("https://www.zaltedex.example/symenixapp?checkoutStatus=success");
            app.Screen<CheckOutConfirmationPage>();
            app.Device.Back();
            app.Screen<DashboardHomePage>();
            // Back on the dashboard root must keep the app open: the page stays and the activity
            // is not finishing.
            app.Device.Back();
            app.Screen<DashboardHomePage>();
            Assert.False(app.Device.Activity.IsFinishing);

            // Connectivity is changed on the device through Device.Run; the offline banner must
            // appear, then clear once access returns.
            app.Device.Run(() => Connectivity.SetNetworkAccess(NetworkAccess.None));
            app.WaitUntilShown("You are offline");
            app.Device.Run(() => Connectivity.SetNetworkAccess(NetworkAccess.Internet));
            Assert.True(app.Device.WaitFor(() => !app.Texts().Contains("You are offline")));

            // The name is changed through the API as this member, and the test refreshes until the
            // new name shows, which checks that the dashboard reloads server data.
            app.AsMember("sam@example.com", "password1").Post("api/Account/UpdateName?firstName=Samantha&lastName=Member", new { });
            app.RefreshUntilShown("Samantha Member");
        }

        /// <summary>What a person types at ./start: a line each time one is asked for.</summary>
        private sealed class Keyboard : TextReader
        {
            public readonly BlockingCollection<string> Lines = new BlockingCollection<string>();

            /// <summary>
            /// Take blocks until the test adds a line, so the launcher waits for each command the
            /// way it would wait for a person typing.
            /// </summary>
            public override string ReadLine() => Lines.Take();
        }

        [Fact]
        public void PersonAtTheStartSignsInByTypingWhatTheScreenShows()
        {
            using var app = new RunningApp();
            app.CreateMember("sam@example.com", "password1", "07700900200");
            var screen = new StringWriter();
            // The synchronized writer locks itself for each write; the test reads what is printed under the same lock.
            var console = TextWriter.Synchronized(screen);
            // Printed takes the same lock as the synchronized writer, so it never reads a
            // half-finished write.
            string Printed() { lock (console) return screen.ToString(); }
            var keyboard = new Keyboard();
            // The original streams are kept so finally can restore them; Console is process-wide,
            // and leaving it swapped would affect later tests.
            var (output, input) = (Console.Out, Console.In);
            Console.SetOut(console);
            Console.SetIn(keyboard);
            try
            {
                // The launcher runs on a pool thread, reading commands from the keyboard and
                // printing each screen to the console writer.
                var launcher = Task.Run(Android.Launcher.Program.Main);
                void Expect(string shown) =>
                    Assert.True(SpinWait.SpinUntil(() => Printed().Contains(shown), 15000), Printed());
                void Enter(string line, string shown)
                {
                    keyboard.Lines.Add(line);
                    Expect(shown);
                }
                Expect("[screen] HomePage: Your Tanning Experts | [Login] | [Sign Up to the App] | [Continue as a Guest]");
                Enter("tap Login", "[screen] LoginPage: Login | Use your email address and password | Email: \"\" | Password: \"\"");
                Enter("type Email = sam@example.com", "Email: \"sam@example.com\"");
                // The password is masked with one bullet per character, so nine characters give
                // nine bullets.
                Enter("type Password = password1", "Password: \"•••••••••\"");
                // A type command with nothing after "=" clears the field and leaves the password
                // untouched.
                Enter("type Email =", "Email: \"\" | Password: \"•••••••••\"");
                Enter("type Email = sam@example.com", "Email: \"sam@example.com\" | Password: \"•••••••••\"");
                // The button is labelled "Login", so tapping "Sign in" only reports that nothing
                // matches and stays on LoginPage.
                Enter("tap Sign in", "Nothing shows \"Sign in\" to tap; the screen shows LoginPage:");
                Enter("tap Login", "[screen] DashboardHomePage:");
                Enter("tap Account", "[screen] DashboardProfilePage:");
                Enter("tap Logout", "dialog Confirm logout: Are you sure you want to logout? [Logout] [Cancel]");
                Enter("answer yes", "[screen] HomePage:");
                keyboard.Lines.Add("quit");
                // "quit" ends Main; Result blocks until it returns, and the expected exit code is
                // 0.
                Assert.Equal(0, launcher.Result);
            }
            finally
            {
                Console.SetOut(output);
                Console.SetIn(input);
            }
        }
    }
}
