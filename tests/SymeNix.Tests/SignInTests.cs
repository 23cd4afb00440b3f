/*
 * Covers sign-in, its refusals, forgotten password, guest access and logout. WithMember creates
 * sam with a verified email through the backend before launching, so most tests begin on the home
 * page with an account ready. A successful sign-in is checked against what the app keeps in
 * SecureStorage and Preferences and against the backend's record for the member.
 */
using System;
using Acr.UserDialogs;
using SymeNix.Constants;
using SymeNix.Features;
using SymeNix.Features.Dashboard;
using SymeNix.Features.ForgottenPassword;
using SymeNix.Features.Home;
using SymeNix.Features.Login;
using SymeNix.Features.Register;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace SymeNix.Tests
{
    /// <summary>Jobs: sign in, forgotten password, continue as a guest, log out.</summary>
    [Collection("app")]
    public class SignInTests
    {
        /// <summary>
        /// The member is created before Launch so the account exists when the app starts. The
        /// caller disposes the returned app.
        /// </summary>
        private static RunningApp WithMember()
        {
            var app = new RunningApp();
            app.CreateMember("sam@example.com", "password1", "07700900200");
            return app.Launch();
        }

        [Fact]
        public void MemberSignsInAndLogsOut()
        {
            using var app = WithMember();
            app.SignIn("sam@example.com", "password1");
            app.WaitUntilShown("Sam Member");
            var member = app.Member("sam@example.com");
            // After sign-in SecureStorage holds the backend's ApiKey, the account Id as text and a
            // GUID secret, and the backend holds the device id stored in Preferences.
            Assert.Equal(member.GetProperty("ApiKey").GetString(), SecureStorage.GetAsync("SetApiKey").Result);
            Assert.Equal(member.GetProperty("Id").GetInt32().ToString(), SecureStorage.GetAsync("SetAccountId").Result);
            Assert.True(Guid.TryParse(SecureStorage.GetAsync("SetAccountSecret").Result, out _));
            Assert.Equal(Preferences.Get(PreferencesKeys.DeviceId, null), member.GetProperty("DeviceId").GetString());

            Assert.True(app.TapTab("Account"));
            app.Screen<DashboardProfilePage>();
            app.Tap("Logout");
            // Logout asks through UserDialogs. The wait is on the dialog's title, then
            // Answer(true) confirms.
            Assert.True(app.Device.WaitFor(() => ((UserDialogsImplementation)UserDialogs.Instance).Current?.Title == "Confirm logout"));
            app.Device.Answer(true);
            app.Screen<HomePage>();
            // Logout removes the key, and a fresh launch opens on the home page, not the
            // dashboard.
            Assert.Null(SecureStorage.GetAsync("SetApiKey").Result);
            app.Launch().Screen<HomePage>();
        }

        /// <summary>
        /// Each row meets one check: an empty email, an email without @, an empty password, and a
        /// wrong password that the backend refuses.
        /// </summary>
        [Theory]
        [InlineData("", "password1", "You must enter an email address")]
        [InlineData("sam.example.com", "password1", "The email is not in a valid format")]
        [InlineData("sam@example.com", "", "You must enter a password")]
        [InlineData("sam@example.com", "wrong-password", "The email address or password is incorrect.")]
        public void SignInIsRefusedWithTheReason(string email, string password, string message)
        {
            using var app = WithMember();
            app.Screen<HomePage>();
            app.Tap("Login");
            app.Screen<LoginPage>();
            app.Type("Email", email);
            app.Type("Password", password);
            app.Tap("Login");
            app.Screen<MessagePopupPage>();
            app.WaitUntilShown(message);
        }

        [Fact]
        public void OfflineSignInIsStoppedWithAWarning()
        {
            using var app = WithMember();
            app.Screen<HomePage>();
            app.Tap("Login");
            app.Screen<LoginPage>();
            app.Type("Email", "sam@example.com");
            app.Type("Password", "password1");
            // Network access is cut on the device thread after typing. The app stops before
            // signing in and stores no key.
            app.Device.Run(() => Connectivity.SetNetworkAccess(NetworkAccess.None));
            app.Tap("Login");
            app.WaitUntilShown("You are offline");
            Assert.Null(SecureStorage.GetAsync("SetApiKey").Result);
        }

        [Fact]
        public void MemberWithAnUnverifiedEmailIsAskedToCompleteRegistration()
        {
            using var app = new RunningApp();
            // Built without CreateMember: no email link is followed and age verification is not
            // skipped, so sign-in leads to the complete-registration page.
            app.Post("api/Registration/SendSmsVerification", new { PhoneNumber = "07700900300" });
            var code = app.SmsCodeFor("07700900300");
            app.Post("api/Registration/VerifySmsCode", new { PhoneNumber = "07700900300", Code = code });
            app.Post("api/Registration/CreateAccount", new { FirstName = "Una", LastName = "Verified", MobileNumber = "07700900300", VerificationCode = code, EmailAddress = "una@example.com", Password = "password1" });
            app.Launch().Screen<HomePage>();
            app.Tap("Login");
            app.Type("Email", "una@example.com");
            app.Type("Password", "password1");
            app.Tap("Login");
            app.Screen<RegisterCompleteRegistrationPage>();
        }

        [Fact]
        public void ForgottenPasswordSendsTheResetEmailOrOffersToSignUp()
        {
            using var app = WithMember();
            app.Screen<HomePage>();
            app.Tap("Login");
            app.Screen<LoginPage>();
            app.Tap("Forgot Password");
            app.Screen<ForgottenPasswordPage>();
            app.Type("Email", "sam@example.com");
            app.Tap("Reset Password");
            // A known email gets a dialog and a reset message in the outbox. An unknown one offers
            // Sign up, which opens the mobile registration page.
            app.Screen<DialogPopupPage>();
            app.WaitUntilShown("Reset password email sent");
            Assert.Contains("reset your password", app.LastMessageTo("sam@example.com"));
            app.Tap("Return to login screen");
            app.Screen<LoginPage>();

            app.Tap("Forgot Password");
            app.Screen<ForgottenPasswordPage>();
            app.Type("Email", "nobody@example.com");
            app.Tap("Reset Password");
            app.WaitUntilShown("Unknown account");
            app.Tap("Sign up");
            app.Screen<RegisterMobilePage>();
        }

        [Fact]
        public void GuestGetsTheDashboardWithoutTheStudioLoginAndAccountTabs()
        {
            // Launched with no member created.
            using var app = new RunningApp().Launch();
            app.Screen<HomePage>();
            app.Tap("Continue as a Guest");
            app.Screen<DashboardHomePage>();
            // TapTab returns false when no tab has that title, so a guest has neither an Account
            // tab nor a Login tab.
            Assert.False(app.TapTab("Account"));
            Assert.False(app.TapTab("Login"));
            // Routing straight to //Profile still leaves the dashboard on top for a guest.
            app.Device.Run(() => Shell.Current.GoToAsync("//Profile"));
            app.Screen<DashboardHomePage>();
        }
    }
}
