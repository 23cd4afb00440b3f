/*
 * End-to-end tests of the Account tab that drive a RunningApp by tapping and typing, then check
 * both the screen and the member record held on the server. Each test begins with AtAccount, which
 * seeds two members, signs in as the first and opens the Account tab. The second member exists
 * only so that the duplicate email and duplicate mobile checks have something to collide with.
 * Server-side checks go through Profile, which fetches the member again on every call, so they are
 * polled with Device.WaitFor because a save can land after the page has already returned. Tests in
 * the "app" collection run one at a time under xUnit.
 */
using System.Linq;
using SymeNix.Features;
using SymeNix.Features.Dashboard;
using SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails;
using SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditEmailAddress;
using SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditMobileNumber;
using SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditName;
using SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditPassword;
using SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditPinNumber;
using SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails;
using SymeNix.Features.Dashboard.Tabs.Profile.ReferAFriend;
using SymeNix.Features.Login;
using SymeNix.Features.Register;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace SymeNix.Tests
{
    /// <summary>Jobs of the Account tab: profile edits, preferences, help, information pages, refer a friend, saved cards.</summary>
    [Collection("app")]
    public class AccountTests
    {
        /// <summary>
        /// Builds a fresh app for each test and leaves it on DashboardProfilePage. TapTab reports
        /// whether the tab could be tapped, so asserting it fails the setup early if the Account
        /// tab is missing.
        /// </summary>
        private static RunningApp AtAccount()
        {
            var app = new RunningApp();
            app.CreateMember("sam@example.com", "password1", "07700900200");
            // The email and mobile number of this member are reused below as the "already exists"
            // cases for the email, mobile and refer-a-friend checks.
            app.CreateMember("taken@example.com", "password1", "07700900999");
            app.Launch().SignIn("sam@example.com", "password1");
            // Waits for the member's name in the dashboard header so that sign-in has finished
            // before the tab is tapped.
            app.WaitUntilShown("Sam Member");
            Assert.True(app.TapTab("Account"));
            app.Screen<DashboardProfilePage>();
            return app;
        }

        /// <summary>
        /// Fetches the member again each time it is called, so a WaitFor lambda that calls it sees
        /// the latest stored profile rather than a snapshot.
        /// </summary>
        private static JsonProfile Profile(RunningApp app) => new JsonProfile(app.Member("sam@example.com").GetProperty("Profile"));

        /// <summary>
        /// Wraps the profile JSON so tests can read a field by name as a string. A missing field
        /// throws from GetProperty. JsonElement.ToString turns booleans into "True" or "False" and
        /// gives numbers as their raw text, which is why the opt-in check compares against "True".
        /// </summary>
        private sealed class JsonProfile
        {
            private readonly System.Text.Json.JsonElement _profile;

            public JsonProfile(System.Text.Json.JsonElement profile) => _profile = profile;

            public string this[string name] => _profile.GetProperty(name).ToString();
        }

        /// <summary>
        /// The "Change" buttons are picked by index in screen order: 0 name, 1 mobile, 2 email, 3
        /// password, 4 PIN.
        /// </summary>
        [Fact]
        public void MemberChangesNamePinAndPassword()
        {
            using var app = AtAccount();
            app.Tap("Profile Details");
            app.Screen<EditProfileDetailsPage>();
            app.WaitUntilShown("07700900200");

            app.Tap("Change", 0);
            app.Screen<EditNamePage>();
            // Clearing both names produces a single message with one required-field line per name,
            // separated by a newline, which must be dismissed before retyping.
            app.Type("FIRST NAME", "");
            app.Type("LAST NAME", "");
            app.Tap("Save");
            app.WaitUntilShown("First Name is Required\nLast Name is Required");
            app.Tap("Dismiss");
            app.Type("FIRST NAME", "Samuel");
            app.Type("LAST NAME", "Memberson");
            app.Tap("Save");
            app.Screen<EditProfileDetailsPage>();
            app.WaitUntilShown("Samuel Memberson");

            app.Tap("Change", 4);
            app.Screen<EditPinNumberPage>();
            // "12" is too short. The message shows that a PIN must be exactly 4 digits, and a
            // mismatched confirmation is only reported once the new PIN itself is valid.
            app.Type("NEW PIN", "12");
            app.Tap("Save");
            app.ExpectMessage("New PIN number must be 4 numbers.");
            app.Type("NEW PIN", "4321");
            app.Type("CONFIRM PIN", "4322");
            app.Tap("Save");
            app.ExpectMessage("Confirmation PIN does not match.");
            app.Type("CONFIRM PIN", "4321");
            app.Tap("Save");
            app.Screen<EditProfileDetailsPage>();
            // Confirms that the new PIN reached the server, not just the page.
            Assert.True(app.Device.WaitFor(() => Profile(app)["PIN"] == "4321"));

            app.Tap("Change", 3);
            app.Screen<EditPasswordPage>();
            // Saving with every field empty reports the missing current password first.
            app.Tap("Save");
            app.ExpectMessage("Current password is required");
            app.Type("OLD PASSWORD", "wrong-password");
            app.Type("NEW PASSWORD", "password2");
            app.Type("CONFIRM NEW PASSWORD", "password2");
            app.Tap("Save");
            app.ExpectMessage("The current password is incorrect.");
            // Only the old password is retyped. The new password and its confirmation keep the
            // values typed before the failed save.
            app.Type("OLD PASSWORD", "password1");
            app.Tap("Save");
            app.Screen<EditProfileDetailsPage>();
            // Using the new password with AsMember checks the change against the server.
            app.AsMember("sam@example.com", "password2");
        }

        [Fact]
        public void MemberChangesMobileWithTheSmsCode()
        {
            using var app = AtAccount();
            app.Tap("Profile Details");
            app.Screen<EditProfileDetailsPage>();
            app.Tap("Change", 1);
            app.Screen<EditMobileNumberPage>();
            app.Tap("Send Verification Code");
            app.ExpectMessage("New Phone Number is Required");
            // The entry is found by its placeholder. The number is typed with a space, yet the
            // stored value checked at the end has no space, so spacing does not count toward the
            // number.
            app.Type("07*** ******", "07700 900999");
            app.Tap("Send Verification Code");
            // 07700 900999 belongs to the second seeded member.
            app.ExpectMessage("An account with this mobile number already exists.");
            app.Type("07*** ******", "07700 900201");
            app.Tap("Send Verification Code");
            app.WaitUntilShown("Verification Code Sent");
            // Save is checked before any code is entered, so the missing-code message is covered.
            app.Tap("Save");
            app.ExpectMessage("Verification Code is Required");
            // SmsCodeFor takes the number without its space, the same form that is stored.
            app.Type("5-Digit Verification code", app.SmsCodeFor("07700900201"));
            app.Tap("Save");
            app.Screen<EditProfileDetailsPage>();
            Assert.True(app.Device.WaitFor(() => Profile(app)["MobileNumber"] == "07700900201"));
        }

        [Fact]
        public void MemberChangesEmailAndSignsInAgainWithIt()
        {
            using var app = AtAccount();
            app.Tap("Profile Details");
            app.Screen<EditProfileDetailsPage>();
            app.Tap("Change", 2);
            app.Screen<EditEmailAddressPage>();
            // The field starts out holding the current email, so Verify with no edit is reported
            // as unchanged before the empty check is reached.
            app.Tap("Verify");
            app.ExpectMessage("You have not changed the email address.");
            app.Type("NEW EMAIL ADDRESS", "");
            app.Tap("Verify");
            app.ExpectMessage("New Email Address is Required.");
            app.Type("NEW EMAIL ADDRESS", "taken@example.com");
            app.Tap("Verify");
            // A taken address is reported in a MessagePopupPage, not as an inline message, so it
            // needs Dismiss to return to the edit page.
            app.Screen<MessagePopupPage>();
            app.Tap("Dismiss");
            app.Screen<EditEmailAddressPage>();
            app.Type("NEW EMAIL ADDRESS", "samuel@example.com");
            app.Tap("Verify");
            // A successful change signs the member out to LoginPage with the new address
            // prefilled, and a confirmation message is sent to that address.
            app.Screen<LoginPage>();
            Assert.Equal("samuel@example.com", app.TextOf("Email"));
            Assert.Contains("confirm your e-mail", app.LastMessageTo("samuel@example.com"));
        }

        [Fact]
        public void PreferencesHelpAndInformationPages()
        {
            using var app = AtAccount();
            app.Tap("Communication Preferences");
            app.Screen<DashboardCommunicationPreferencesPage>();
            // The push notification toggle must not be offered on this page.
            Assert.False(app.Shows("Enable Push Notifications"));
            app.Check("Send me offers by email");
            app.Tap("Save");
            app.Screen<DashboardProfilePage>();
            Assert.True(app.Device.WaitFor(() => Profile(app)["IsEmailOptIn"] == "True"));

            app.Tap("Need Help?");
            app.Screen<DashboardHelpPage>();
            app.Tap("0800 000 0000");
            app.Tap("helpline@support.example");
            // DeviceActions.Log records the platform calls. The dialer receives the number with
            // its spaces removed (0800 000 0000 becomes 08000000000), and the email carries a
            // fixed subject that includes the app version.
            Assert.True(app.Device.WaitFor(() => DeviceActions.Log.Contains("PhoneDialer.Open 08000000000")
                && DeviceActions.Log.Contains("Email.ComposeAsync helpline@support.example Requesting help from the Mobile App (v1.0)")));
            app.Device.Back();
            app.Screen<DashboardProfilePage>();

            // Both legal links open the in-app web overlay, and the described URL must carry
            // mobileView=true as its query.
            foreach (var link in new[] { "View Terms & Conditions", "View Privacy Policy" })
            {
                app.Tap(link);
                app.Screen<WebOverlayPopupPage>();
                Assert.Matches(@"web https://\S+\?mobileView=true", app.Describe());
                app.Device.Back();
                app.Screen<DashboardProfilePage>();
            }
        }

        [Fact]
        public void MemberRefersFriendsWithinTheRules()
        {
            using var app = AtAccount();
            // Types a number into the field found by its placeholder, then taps the submit button.
            // That button's lowercase "friend" sets it apart from the "Refer a Friend" row on the
            // profile page.
            void Refer(string number)
            {
                app.Type("07*** ******", number);
                app.Tap("Refer a friend");
            }
            app.Tap("Refer a Friend");
            app.Screen<ReferAFriendTermsAndConditionsPage>();
            app.Tap("Accept");
            app.Screen<ReferAFriendMobileNumberPage>();
            // The cases run in the order the rules are checked. "" is empty. "08700 900000" has
            // the wrong prefix. "07700 9001" has 9 digits. "07700 9001A0" has 11 characters, so it
            // passes the length rule and fails only on the letter.
            Refer("");
            app.WaitUntilShown("UK Mobile Number is required");
            Refer("08700 900000");
            app.WaitUntilShown("UK Mobile Numbers start with 07");
            Refer("07700 9001");
            app.WaitUntilShown("Wrong length - UK Mobiles are 11 digits");
            Refer("07700 9001A0");
            app.WaitUntilShown("Numbers only please");
            // The number of the second seeded member is rejected in a popup that must be
            // dismissed.
            Refer("07700 900999");
            app.WaitUntilShown("already a member");
            app.Tap("Dismiss");
            Refer("07700 900501");
            app.Screen<ReferAFriendConfirmationPage>();
            Assert.Contains("invited you to Zaltedex", app.LastMessageTo("07700900501"));
            app.Tap("Awesome!");
            app.Screen<DashboardProfilePage>();

            app.Tap("Refer a Friend");
            app.Screen<ReferAFriendTermsAndConditionsPage>();
            app.Tap("Accept");
            app.Screen<ReferAFriendMobileNumberPage>();
            // The same number is referred again and is refused because it already has a pending
            // referral.
            Refer("07700 900501");
            app.WaitUntilShown("Only one customer can refer a friend at one time");
        }

        [Fact]
        public void MemberAddsCardsChoosesTheDefaultAndDeletesOne()
        {
            using var app = AtAccount();
            // The card number and CVV entries have no placeholder, so they are found by predicate:
            // both use the numeric keyboard, and the card number allows more than 4 characters
            // while the CVV allows at most 4.
            void AddCard(string number, string holder)
            {
                app.Tap("Add New Card");
                app.Screen<DashboardPaymentDetailsAddCardPage>();
                app.Type(e => e is Entry en && en.Keyboard == Keyboard.Numeric && en.Placeholder == null && en.MaxLength > 4, number);
                app.Type("MM/YY", "12/39");
                app.Type(e => e is Entry en && en.Keyboard == Keyboard.Numeric && en.Placeholder == null && en.MaxLength <= 4, "123");
                app.Type("Name on card", holder);
                app.Tap("Save");
                app.Screen<DashboardPaymentDetailsDisplayCardsPage>();
            }
            app.Tap("Payment Details");
            app.Screen<DashboardPaymentDetailsDisplayCardsPage>();
            app.Tap("Add New Card");
            app.Screen<DashboardPaymentDetailsAddCardPage>();
            // Saving a blank card lists the missing fields. Back returns to the card list without
            // adding anything.
            app.Tap("Save");
            app.ExpectMessage("The following fields are missing");
            app.Device.Back();
            app.Screen<DashboardPaymentDetailsDisplayCardsPage>();

            AddCard("4242424242424242", "Sam Member");
            // The list shows a card by its last four digits.
            app.WaitUntilShown("4242");
            AddCard("5555555555554444", "Sam Member");
            app.WaitUntilShown("4444");
            // Index 1 is the second card added, the one ending 4444.
            app.Tap("EDIT", 1);
            app.Screen<DashboardPaymentDetailsEditCardPage>();
            app.Check("Set this card as default");
            app.Tap("Save");
            app.Screen<DashboardPaymentDetailsDisplayCardsPage>();
            // Single requires exactly one default card on the server, and it must be the one
            // ending 4444.
            Assert.True(app.Device.WaitFor(() => app.AsMember("sam@example.com", "password1").Cards().Single(c => c.IsDefault).Number == "4444"));

            // Index 0 is the card ending 4242. Deleting it leaves one card.
            app.Tap("EDIT", 0);
            app.Screen<DashboardPaymentDetailsEditCardPage>();
            app.Tap("DELETE CARD");
            app.Screen<ConfirmCardDeletionPopupPage>();
            app.Tap("Confirm");
            app.Screen<DashboardPaymentDetailsDisplayCardsPage>();
            Assert.True(app.Device.WaitFor(() => app.Cards().Count() == 1));
        }
    }
}
