using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using Device = Android.Launcher.Device;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Rg.Plugins.Popup.Services;
using SymeNix.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SymeNix.Tests
{
    /// <summary>The app and its backend share process-wide state, so their tests run one at a time.</summary>
    [CollectionDefinition("app", DisableParallelization = true)]
    public class AppCollection
    {
    }

    /// <summary>
    /// The backend stand-in on a free loopback port, and the app started on a device of its own as
    /// the launcher stand-in starts it; the test then acts on the screen as a user would.
    /// </summary>
    public sealed class RunningApp : IDisposable
    {
        private readonly WebApplication _backend;

        public RunningApp()
        {
            Environment.SetEnvironmentVariable("SYMENIX_DEVICE_DIR", Path.Combine(Path.GetTempPath(), "symenix-device-" + Guid.NewGuid().ToString("N")));
            Environment.SetEnvironmentVariable("SYMENIX_LOCATION", null);
            Environment.SetEnvironmentVariable("SYMENIX_DENIED_PERMISSIONS", null);
            Xamarin.Essentials.Connectivity.SetNetworkAccess(Xamarin.Essentials.NetworkAccess.Internet);
            _backend = ZaltedexServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
            _backend.StartAsync().GetAwaiter().GetResult();
            BackendUrl = _backend.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First() + "/";
            Backend = new HttpClient { BaseAddress = new Uri(BackendUrl) };
            Environment.SetEnvironmentVariable("SYMENIX_API_BASE_URL", BackendUrl);
        }

        public string BackendUrl { get; }

        /// <summary>For the test's own calls to the backend: /outbox and /test/...</summary>
        public HttpClient Backend { get; }

        public Device Device { get; private set; }

        /// <summary>Starts the app, as a tap on its icon does.</summary>
        public RunningApp Launch()
        {
            Stop();
            // A new launch is a new process on the device: nothing of the last run still listens.
            typeof(Xamarin.Essentials.Connectivity).GetField(nameof(Xamarin.Essentials.Connectivity.ConnectivityChanged), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            Device = Device.Launch(typeof(MainActivity).Assembly);
            return this;
        }

        /// <summary>Ends the app's process: its popups go with it.</summary>
        private void Stop()
        {
            Device?.Run(() =>
            {
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                    PopupNavigation.Instance.PopAllAsync(false);
            });
            Device?.Quit();
        }

        /// <summary>The page on top at this moment: a popup, else the page the app shows.</summary>
        public Page Top => Device.Top;

        /// <summary>Waits until a page of the type is on top and has appeared on the screen, and gives it.</summary>
        public T Screen<T>(int timeoutMs = 15000) where T : Page
        {
            Assert.True(Device.WaitFor(() => Top is T page && Platform.CurrentPage == page, timeoutMs), $"{typeof(T).Name} did not come on top; the screen shows {Describe()}.");
            return (T)Top;
        }

        public string Describe() => Device.Describe();

        /// <summary>Every text the page on top shows.</summary>
        public List<string> Texts() => Device.Texts();

        public bool Shows(string text) => Texts().Any(t => t.Contains(text));

        public void WaitUntilShown(string text, int timeoutMs = 15000) =>
            Assert.True(Device.WaitFor(() => Shows(text), timeoutMs), $"\"{text}\" is not shown; the screen shows {Describe()}.");

        /// <summary>Takes the profile photo and records the video, and waits on the ID document page.</summary>
        public void CapturePhotoAndVideo()
        {
            Screen<SymeNix.Features.AgeVerification.VerifyAgeTakeProfilePhotoPage>();
            Tap("Take Photo");
            Screen<SymeNix.Features.Home.VerifyAgeTakeVideoPage>();
            Hold("Hold to record", 1500);
            WaitUntilShown("Record again (optional)", 5000);
            Tap("Continue");
            Screen<SymeNix.Features.Home.VerifyAgeTakeDocumentPhotoPage>();
        }

        /// <summary>Brings the app back to the foreground, which reloads the profile, until the text shows.</summary>
        public void RefreshUntilShown(string text)
        {
            var shown = false;
            for (var attempt = 0; attempt < 10 && !shown; attempt++)
            {
                Device.Pause();
                Device.Resume();
                shown = Device.WaitFor(() => Shows(text), 1500);
            }
            Assert.True(shown, $"\"{text}\" is not shown; the screen shows {Describe()}.");
        }

        /// <summary>Waits for the message popup saying it, and dismisses it.</summary>
        public void ExpectMessage(string message)
        {
            Screen<SymeNix.Features.MessagePopupPage>();
            WaitUntilShown(message);
            Tap("Dismiss");
            Assert.True(Device.WaitFor(() => !(Top is SymeNix.Features.MessagePopupPage)));
        }

        // The screen and touch are the launcher's: the tests touch the app through the same Device calls as a person at ./start.
        public void Tap(string text, int nth = 0) => Device.Tap(text, nth);

        public void Press(Func<Button, bool> which) => Device.Press(which);

        public void Hold(string text, int ms) => Device.Hold(text, ms);

        public void Type(string entry, string text) => Device.Type(entry, text);

        public void Type(Func<InputView, bool> which, string text) => Device.Type(which, text);

        public string TextOf(string entry) => Device.TextOf(entry);

        public void Check(string nameOrLabel, bool isChecked = true) => Device.Check(nameOrLabel, isChecked);

        public bool TapTab(string title) => Device.TapTab(title);

        /// <summary>Opens the first link of the last e-mail to the address, as a click on it does.</summary>
        public void FollowLinkIn(string email) =>
            Backend.GetAsync(Regex.Match(LastMessageTo(email), @"https?://\S+").Value).GetAwaiter().GetResult().EnsureSuccessStatusCode();

        /// <summary>The last message the backend sent to the address or number.</summary>
        public string LastMessageTo(string to)
        {
            var messages = Backend.GetFromJsonAsync<JsonElement>("outbox?to=" + Uri.EscapeDataString(to)).GetAwaiter().GetResult();
            return messages.EnumerateArray().Last().GetProperty("Text").GetString();
        }

        public string SmsCodeFor(string phone) => Regex.Match(LastMessageTo(phone), @"\d{5}").Value;

        /// <summary>A member with a verified e-mail, made through the backend's own operations.</summary>
        public void CreateMember(string email, string password, string phone, bool ageVerified = true)
        {
            Backend.DefaultRequestHeaders.Remove("apiKey");
            Backend.DefaultRequestHeaders.Add("apiKey", "<system-api-key>");
            Post("api/Registration/SendSmsVerification", new { PhoneNumber = phone });
            var code = SmsCodeFor(phone);
            Post("api/Registration/VerifySmsCode", new { PhoneNumber = phone, Code = code });
            Post("api/Registration/CreateAccount", new { FirstName = "Sam", LastName = "Member", MobileNumber = phone, VerificationCode = code, EmailAddress = email, Password = password, AgeVerificationSkipped = ageVerified });
            FollowLinkIn(email);
        }

        /// <summary>Signs in on the login page reached from the home page.</summary>
        public void SignIn(string email, string password)
        {
            Screen<SymeNix.Features.Home.HomePage>();
            Tap("Login");
            Screen<SymeNix.Features.Login.LoginPage>();
            Type("Email", email);
            Type("Password", password);
            Tap("Login");
            Screen<SymeNix.Features.Dashboard.DashboardHomePage>();
        }

        /// <summary>What the backend holds for the member.</summary>
        public JsonElement Member(string email) => Backend.GetFromJsonAsync<JsonElement>("test/members/" + email).GetAwaiter().GetResult();

        /// <summary>The backend, called with the member's own key.</summary>
        public RunningApp AsMember(string email, string password)
        {
            var login = Backend.PostAsJsonAsync("api/Authentication/Login", new { Username = email, Password = password }).GetAwaiter().GetResult()
                .Content.ReadFromJsonAsync<JsonElement>().GetAwaiter().GetResult();
            Backend.DefaultRequestHeaders.Remove("apiKey");
            Backend.DefaultRequestHeaders.Add("apiKey", login.GetProperty("Result").GetProperty("ApiKey").GetString());
            return this;
        }

        /// <summary>The saved cards the backend holds for the member whose key the backend client carries.</summary>
        public IEnumerable<(string Number, bool IsDefault)> Cards() =>
            Backend.GetFromJsonAsync<JsonElement>("api/Account/GetSavedCards").GetAwaiter().GetResult().GetProperty("Result")
                .EnumerateArray().Select(c => (c.GetProperty("Number").GetString(), c.GetProperty("IsDefault").GetBoolean())).ToList();

        public void Post(string path, object body) =>
            Backend.PostAsJsonAsync(path, body).GetAwaiter().GetResult().EnsureSuccessStatusCode();

        public void Dispose()
        {
            Stop();
            _backend.StopAsync().GetAwaiter().GetResult();
        }
    }
}
