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

        public Page Top => Device.Run(() => Current);

        /// <summary>The page on top at this moment: a popup, else the page the app shows.</summary>
        private static Page Current => (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Prism.Navigation.PageNavigationService.TopPage();

        /// <summary>Waits until a page of the type is on top, and gives it.</summary>
        public T Screen<T>(int timeoutMs = 15000) where T : Page
        {
            Assert.True(Device.WaitFor(() => Current is T, timeoutMs), $"{typeof(T).Name} did not come on top; the screen shows {Describe()}.");
            return (T)Top;
        }

        public string Describe() => Device.Run(() =>
        {
            var page = Current;
            return page == null ? "nothing" : $"{page.GetType().Name} ({string.Join(" | ", Texts(page))})";
        });

        /// <summary>Every text the page on top shows.</summary>
        public List<string> Texts() => Device.Run(() => Texts(Current));

        private static List<string> Texts(Page page) => Elements(page).SelectMany(e => e switch
        {
            Label l when l.FormattedText != null => new[] { string.Concat(l.FormattedText.Spans.Select(s => s.Text)) },
            Label l => new[] { l.Text },
            Button b => new[] { b.Text },
            _ => new string[0],
        }).Where(t => !string.IsNullOrEmpty(t)).ToList();

        /// <summary>The element and what it shows, leaving out what is hidden.</summary>
        private static IEnumerable<Element> Elements(Element root) => root is VisualElement v && !v.IsVisible
            ? Enumerable.Empty<Element>()
            : new[] { root }.Concat(((IElementController)root).LogicalChildren.SelectMany(Elements));

        public bool Shows(string text) => Texts().Any(t => t.Contains(text));

        public void WaitUntilShown(string text, int timeoutMs = 15000) =>
            Assert.True(Device.WaitFor(() => Texts(Current).Any(t => t.Contains(text)), timeoutMs), $"\"{text}\" is not shown; the screen shows {Describe()}.");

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
                shown = Device.WaitFor(() => Texts(Current).Any(t => t.Contains(text)), 1500);
            }
            Assert.True(shown, $"\"{text}\" is not shown; the screen shows {Describe()}.");
        }

        /// <summary>Waits for the message popup saying it, and dismisses it.</summary>
        public void ExpectMessage(string message)
        {
            Screen<SymeNix.Features.MessagePopupPage>();
            WaitUntilShown(message);
            Tap("Dismiss");
            Assert.True(Device.WaitFor(() => !(Current is SymeNix.Features.MessagePopupPage)));
        }

        /// <summary>Presses the visible button, or taps the visible label or span, whose text is the given one
        /// (the nth of them, counting from 0).</summary>
        public void Tap(string text, int nth = 0) => Device.Run(() =>
        {
            var views = Elements(Current).OfType<View>().ToList();
            views = views.Where(v => !(v is Label l && l.Text == text) || views.OfType<Label>().Where(x => x.Text == text).Skip(nth).FirstOrDefault() == l).ToList();
            if (views.OfType<Button>().FirstOrDefault(b => b.Text == text) is Button button)
            {
                Press(button);
                return;
            }
            foreach (var label in views.OfType<Label>())
            {
                var span = label.FormattedText?.Spans.FirstOrDefault(s => s.Text == text);
                if (label.Text != text && span == null)
                    continue;
                // The tap lands on the span, else on the label or the nearest view around it that listens.
                var listener = span?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                for (Element e = label; listener == null && e is View v; e = e.Parent)
                {
                    listener = v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (listener != null)
                    {
                        listener.SendTapped(v);
                        return;
                    }
                }
                if (listener != null)
                {
                    listener.SendTapped(label);
                    return;
                }
            }
            throw new InvalidOperationException($"Nothing shows \"{text}\" to tap; the screen shows {Describe()}.");
        });

        /// <summary>Presses the first visible button that matches, such as an icon button without text.</summary>
        public void Press(Func<Button, bool> which) => Device.Run(() => Press(Elements(Current).OfType<Button>().First(which)));

        private static void Press(Button button) => ((IButtonController)button).SendClicked();

        /// <summary>Holds the button with that text down for a while, then lets it go.</summary>
        public void Hold(string text, int ms)
        {
            var button = Device.Run(() => Elements(Current).OfType<Button>().First(b => b.Text == text));
            Device.Run(() => ((IButtonController)button).SendPressed());
            System.Threading.Thread.Sleep(ms);
            Device.Run(() => ((IButtonController)button).SendReleased());
        }

        /// <summary>Types into the entry named x:Name, or with that placeholder.</summary>
        public void Type(string entry, string text) => Device.Run(() => Entry(entry).Text = text);

        /// <summary>Types into the first entry that matches, such as one with neither name nor placeholder.</summary>
        public void Type(Func<InputView, bool> which, string text) =>
            Device.Run(() => Elements(Current).OfType<InputView>().First(which).Text = text);

        /// <summary>What the entry named x:Name, or with that placeholder, holds.</summary>
        public string TextOf(string entry) => Device.Run(() => Entry(entry).Text);

        private InputView Entry(string entry) => Elements(Current).OfType<InputView>()
            .First(e => e.StyleId == entry || (e is Entry en && en.Placeholder == entry) || e.FindByName(entry) == e
                || e.Parent?.Parent is SymeNix.Controls.Form.FormFieldText field && field.Title == entry);

        /// <summary>Ticks or clears the check box named x:Name, or the one beside the label with that text.</summary>
        public void Check(string nameOrLabel, bool isChecked = true) => Device.Run(() =>
        {
            var boxes = Elements(Current).OfType<CheckBox>();
            var box = boxes.FirstOrDefault(b => b.FindByName(nameOrLabel) == b)
                ?? boxes.First(b => ((Layout)b.Parent).Children.OfType<Label>().Any(l => l.Text == nameOrLabel));
            box.IsChecked = isChecked;
        });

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

        /// <summary>Taps a tab of the dashboard's tab bar; a disabled tab does not react.</summary>
        public bool TapTab(string title) => Device.Run(() =>
        {
            var shell = (Shell)Application.Current.MainPage;
            var tab = shell.CurrentItem.Items.First(t => t.Title == title);
            if (!tab.IsEnabled)
                return false;
            shell.CurrentItem.CurrentItem = tab;
            return true;
        });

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
