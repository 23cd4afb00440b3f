/*
 * Walks registration from the mobile number to the signed-in dashboard and checks each step's
 * refusals: the number's format and whether an account already holds it, the SMS code, personal
 * details, password and terms. Every test starts its own RunningApp. EnterMobile goes from the
 * home page to the mobile page and submits a number. AtPersonalDetails continues through code
 * verification to the details page, with a member already created on 07700900200 so that a taken
 * number and email exist. SMS codes are read back from the backend outbox, keyed by the number
 * they were sent to.
 */
using SymeNix.Features;
using SymeNix.Features.AgeVerification;
using SymeNix.Features.Dashboard;
using SymeNix.Features.Home;
using SymeNix.Features.Register;
using SymeNix.Features.Register.Pages.Complete_Registration;
using Xunit;

namespace SymeNix.Tests
{
    /// <summary>Job: register an account, from the mobile number to the dashboard.</summary>
    [Collection("app")]
    public class RegistrationTests
    {
        /// <summary>
        /// Expects the home page on top, so it must follow Launch or a return home. The number
        /// field is found by the text "07*** ******".
        /// </summary>
        private static void EnterMobile(RunningApp app, string phone)
        {
            app.Screen<HomePage>();
            app.Tap("Sign Up to the App");
            app.Screen<RegisterMobilePage>();
            app.Type("07*** ******", phone);
            app.Tap("Send Verification Code");
        }

        [Fact]
        public void NewMemberRegistersWithAgeCaptureAndEndsSignedIn()
        {
            using var app = new RunningApp().Launch();
            EnterMobile(app, "07700 900400");
            app.Screen<VerifyMobilePage>();
            // The number is typed with a space but looked up without one, so the SMS must be
            // addressed to the number with its space removed.
            app.Type("Verification Code", app.SmsCodeFor("07700900400"));
            app.Tap("Confirm the Code");

            app.Screen<RegisterPersonalDetailsPage>();
            app.Type("Email (required)", "new@example.com");
            app.Type("First Name (required)", "nia");
            app.Type("Last Name (required)", "new");
            // DateOfBirth is the entry's name, not its label. Its placeholder changes with focus,
            // as the date-of-birth test shows.
            app.Type("DateOfBirth", "01/02/1990");
            app.Type("Postcode (required)", "LS1 4AP");
            app.Check("Female");
            app.Tap("Next");

            app.Screen<RegisterSetPasswordPage>();
            app.Type("Password", "password1");
            app.Type("Confirm password", "password1");
            app.Tap("Next");

            // Profile photo and video, then Take Photo on the document page.
            app.CapturePhotoAndVideo();
            app.Tap("Take Photo");

            app.Screen<RegisterTermsAndConditionsPage>();
            app.Check("termsAndConditions");
            app.Tap("Create Account");
            app.Screen<RegisterCompleteRegistrationPage>();
            // Right after account creation the profile's VerificationStatus reads 0. The e-mail
            // link is then followed on the backend, so Continue can go on to the completed page.
            Assert.Equal(0, app.Member("new@example.com").GetProperty("Profile").GetProperty("VerificationStatus").GetInt32());
            app.FollowLinkIn("new@example.com");
            app.Tap("Continue");
            app.Screen<RegisterRegistrationCompletedPage>();
            app.Tap("Continue");
            app.Screen<DashboardHomePage>();
            // The lower-case names typed, "nia" and "new", are shown as "Nia New".
            app.WaitUntilShown("Nia New");
        }
    
        /// <summary>
        /// Defaults to 07700900500. A caller passing another number gets whatever the backend holds
        /// for it; 07700900001 comes back with details already filled in.
        /// </summary>
        private static RunningApp AtPersonalDetails(string phone = "07700900500")
        {
            var app = new RunningApp();
            app.CreateMember("taken@example.com", "password1", "07700900200");
            app.Launch();
            EnterMobile(app, phone);
            app.Screen<VerifyMobilePage>();
            app.Type("Verification Code", app.SmsCodeFor(phone));
            app.Tap("Confirm the Code");
            app.Screen<RegisterPersonalDetailsPage>();
            return app;
        }

        [Fact]
        public void MobileNumberMustBeAUkMobileWithoutAnAccount()
        {
            using var app = new RunningApp();
            app.CreateMember("sam@example.com", "password1", "07700900200");
            app.Launch();
            // Three refusals in turn: an empty number, a landline-style 01234 number as not UK,
            // then sam's number as an existing account, which offers both Login and Reset
            // password.
            EnterMobile(app, "");
            app.ExpectMessage("You must enter a mobile number");
            app.Type("07*** ******", "01234 567890");
            app.Tap("Send Verification Code");
            app.ExpectMessage("The number you have entered is not a valid UK number.");

            app.Type("07*** ******", "07700 900200");
            app.Tap("Send Verification Code");
            app.WaitUntilShown("Account already exists");
            app.Tap("Login");
            app.Screen<SymeNix.Features.Login.LoginPage>();
            // Launch stops the old process first, so the home page is on top again for EnterMobile
            // to reach the second choice.
            app.Launch();
            EnterMobile(app, "07700 900200");
            app.WaitUntilShown("Account already exists");
            app.Tap("Reset password");
            app.Screen<SymeNix.Features.ForgottenPassword.ForgottenPasswordPage>();
        }

        [Fact]
        public void OnlyTheCodeSentGoesOn()
        {
            using var app = new RunningApp().Launch();
            EnterMobile(app, "07700 900600");
            app.Screen<VerifyMobilePage>();
            app.Tap("Confirm the Code");
            app.ExpectMessage("You must enter a verification code");
            var code = app.SmsCodeFor("07700900600");
            // Picks a five-digit code sure to differ from the one sent: 22222 if the sent code is
            // 11111, else 11111.
            app.Type("Verification Code", code == "11111" ? "22222" : "11111");
            app.Tap("Confirm the Code");
            app.ExpectMessage("The verification code is not correct.");
        }

        [Fact]
        public void PersonalDetailsAreCheckedAndTheDateOfBirthShowsItsPattern()
        {
            using var app = AtPersonalDetails();
            // Focus and Unfocus run on the device's UI thread. The placeholder shows the date
            // pattern while focused and the label again after; the 500 ms pause holds focus a
            // moment before leaving.
            app.Device.Run(() => ((Xamarin.Forms.Entry)app.Top.FindByName("DateOfBirth")).Focus());
            Assert.True(app.Device.WaitFor(() => ((Xamarin.Forms.Entry)app.Top.FindByName("DateOfBirth")).Placeholder == "dd/mm/yyyy"));
            System.Threading.Thread.Sleep(500);
            app.Device.Run(() => ((Xamarin.Forms.Entry)app.Top.FindByName("DateOfBirth")).Unfocus());
            Assert.True(app.Device.WaitFor(() => ((Xamarin.Forms.Entry)app.Top.FindByName("DateOfBirth")).Placeholder == "Date of Birth (required)"));

            app.Tap("Next");
            // All six empty fields are named in one message, in form order.
            app.ExpectMessage("The following fields are required: Email, First Name, Last Name, Date of Birth, Postcode, Gender.");
            app.Type("Email (required)", "not-an-email");
            app.Type("First Name (required)", "Nia");
            app.Type("Last Name (required)", "New");
            app.Type("DateOfBirth", "01/02/1990");
            app.Type("Postcode (required)", "LS1 4AP");
            app.Check("Female");
            app.Tap("Next");
            app.ExpectMessage("The format of the email address is invalid.");
            app.Type("Email (required)", "taken@example.com");
            app.Type("DateOfBirth", "01/02/2990");
            app.Tap("Next");
            app.ExpectMessage("Date Of Birth must be in the past.");
            app.Type("DateOfBirth", "01/02/1990");
            app.Tap("Next");
            app.ExpectMessage("The specified email is already taken.");
        }

        [Fact]
        public void PasswordNeedsEightCharactersTwiceAndTheTermsMustBeAccepted()
        {
            using var app = AtPersonalDetails("07700900001");
            // For 07700900001 the email is pre-filled, and Next passes without typing; the
            // dashboard later shows Jo Walker, so the other fields were filled too.
            Assert.Equal("jo.walker@example.com", app.TextOf("Email (required)"));
            app.Tap("Next");
            app.Screen<RegisterSetPasswordPage>();
            // "short" has 5 characters, under the 8 required. Next, lengths pass but the two
            // entries differ.
            app.Type("Password", "short");
            app.Type("Confirm password", "short");
            app.Tap("Next");
            app.ExpectMessage("Your password must be at least 8 characters.");
            app.Type("Password", "password1");
            app.Type("Confirm password", "password2");
            app.Tap("Next");
            app.ExpectMessage("The entered passwords do not match.");
            app.Type("Confirm password", "password1");
            app.Tap("Next");

            app.Screen<RegisterTermsAndConditionsPage>();
            // The terms open in a web overlay popup, which Back closes.
            app.Tap("Terms and Conditions");
            app.Screen<WebOverlayPopupPage>();
            app.Device.Back();
            app.Screen<RegisterTermsAndConditionsPage>();
            // With the box unchecked, Create Account neither moves on nor raises a popup: after
            // 500 ms the same page is still on top.
            app.Tap("Create Account");
            app.Screen<RegisterTermsAndConditionsPage>();
            System.Threading.Thread.Sleep(500);
            Assert.IsType<RegisterTermsAndConditionsPage>(app.Top);
            app.Check("termsAndConditions");
            app.Tap("Create Account");
            // Unlike the first test, no photo steps come between password and terms, and no e-mail
            // link is needed before the completed page.
            app.Screen<RegisterRegistrationCompletedPage>();
            app.Tap("Continue");
            app.Screen<DashboardHomePage>();
            app.WaitUntilShown("Jo Walker");
        }
    }
}
