/*
 * Tests the signed-in dashboard, the guest path and the studio-login QR code by driving a
 * RunningApp. SignedIn sets the mobile settings on the server before launch, so the Refer a friend
 * button flag is already in place when home loads. One QR test reads the live code from the
 * screen, decodes the rendered barcode with ZXing and matches parts of it against the account id
 * and device id. The other checks QRCodeModel.GenerateCode directly against a hash built in the
 * test.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using SymeNix.Features.Dashboard;
using SymeNix.Features.Dashboard.Tabs.Profile.ReferAFriend;
using SymeNix.Features.Home;
using SymeNix.Features.Register;
using Xamarin.Forms;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;

namespace SymeNix.Tests
{
    /// <summary>Jobs: the dashboard header, Home and Offers tabs, promotions, and the studio-login QR code and PIN.</summary>
    [Collection("app")]
    public class DashboardTests
    {
        private static RunningApp SignedIn(bool referAFriendButton = false)
        {
            var app = new RunningApp();
            // Posted before the member exists and before launch, so the first load of home reads
            // the flag.
            app.Post("test/mobile-settings", new { IsHomeReferAFriendButtonActive = referAFriendButton });
            app.CreateMember("sam@example.com", "password1", "07700900200");
            app.Launch().SignIn("sam@example.com", "password1");
            app.WaitUntilShown("Sam Member");
            return app;
        }

        [Fact]
        public void MemberReadsTheHeaderAndBuysFromHomeAndOffers()
        {
            using var app = SignedIn();
            app.WaitUntilShown("Sam Member");
            // A new member starts with a zero balance.
            app.WaitUntilShown("0 minutes · 0 credits");
            app.WaitUntilShown("Buy Now");
            app.Tap("Buy Now");
            app.Screen<CheckOutPage>();
            app.WaitUntilShown("60 Minutes for £30");
            app.Device.Back();
            app.Screen<DashboardHomePage>();

            // The page type comes from a tuple rather than a type argument, so the check uses
            // IsInstanceOfType inside WaitFor. The link text is the failure message.
            foreach (var (link, page) in new[] { ("Redeem voucher", typeof(RedeemVoucherPage)), ("Top up", typeof(TopUpPage)) })
            {
                app.Tap(link);
                Assert.True(app.Device.WaitFor(() => page.IsInstanceOfType(app.Top)), link);
                app.Device.Back();
                app.Screen<DashboardHomePage>();
            }
            foreach (var link in new[] { "Balance conditions", "Membership" })
            {
                app.Tap(link);
                app.Screen<WebOverlayPopupPage>();
                app.Device.Back();
                app.Screen<DashboardHomePage>();
            }

            Assert.True(app.TapTab("Offers"));
            app.Screen<DashboardOffersPage>();
            app.WaitUntilShown("You're new here!");
            // The featured offer is tapped by its image file name.
            app.Tap("first-featured.jpg");
            app.Screen<BuyOfferPopupPage>();
            app.Tap("Cancel");
            app.Screen<DashboardOffersPage>();
            app.WaitUntilShown("Summer glow");
            app.Tap("Summer glow");
            app.Screen<WebOverlayPopupPage>();
            app.Device.Back();
            app.Screen<DashboardOffersPage>();
            app.Tap("50 credits");
            app.Screen<BuyOfferPopupPage>();
            app.Tap("Buy");
            app.Screen<CheckOutPage>();
            app.WaitUntilShown("50 Credits for £45");
        }

        [Fact]
        public void ReferAFriendButtonReadsAndOpensTheReferralPages()
        {
            using var app = SignedIn(referAFriendButton: true);
            app.WaitUntilShown("Refer a friend");
            app.Tap("Refer a friend");
            app.Screen<ReferAFriendTermsAndConditionsPage>();
        }

        [Fact]
        public void GuestIsAskedToSignUpBeforeBuying()
        {
            using var app = new RunningApp().Launch();
            app.Screen<HomePage>();
            app.Tap("Continue as a Guest");
            app.Screen<DashboardHomePage>();
            app.WaitUntilShown("Buy Now");
            // A guest's Buy Now leads to the Offers tab, and the offer popup asks the guest to
            // sign up instead of buying.
            app.Tap("Buy Now");
            app.Screen<DashboardOffersPage>();
            app.Tap("60 minutes");
            app.Screen<BuyOfferPopupPage>();
            app.WaitUntilShown("You need to sign up or login to buy offers");
            app.Tap("Cancel");
            app.Tap("Click here to sign up and unlock all the features!");
            app.Screen<RegisterMobilePage>();
        }

        [Fact]
        public void StudioLoginShowsARotatingQrCodeAndThePinOnRequest()
        {
            using var app = SignedIn();
            Assert.True(app.TapTab("Login"));
            var page = app.Screen<DashboardSignInPage>();
            // Pulls the quoted QR value out of the screen description. It is empty until a code
            // has been rendered.
            string Code() => Regex.Match(app.Describe(), "QR \"([^\"]*)\"").Groups[1].Value;
            Assert.True(app.Device.WaitFor(() => Code() != ""));
            // Reads the barcode view on the UI thread.
            var (first, barcode) = app.Device.Run(() =>
            {
                var view = (ZXingBarcodeImageView)page.FindByName("qrCode");
                return (view.BarcodeValue, view.Barcode);
            });
            // Decoding the rendered matrix shows that the image encodes the same string as
            // BarcodeValue.
            Assert.Equal(first, Decode(barcode));

            var member = app.Member("sam@example.com");
            var deviceId = Xamarin.Essentials.Preferences.Get(SymeNix.Constants.PreferencesKeys.DeviceId, null);
            // The first 9 characters are "02" plus the account id padded to 7 digits; id 42 gives
            // "020000042". Characters 9 to 18 hold the timestamp, and 19 to 24 hold the last six
            // characters of the device id.
            Assert.Equal("02" + member.GetProperty("Id").GetInt32().ToString("D7"), first.Substring(0, 9));
            Assert.Equal(deviceId.Substring(deviceId.Length - 6), first.Substring(19, 6));
            // The code must rotate to a new value within 8000 ms.
            Assert.True(app.Device.WaitFor(() => Code() != first, 8000), "the code did not change");

            // The PIN stays masked as "****" until the icon is tapped.
            app.WaitUntilShown("****");
            app.Tap("U+F6D0");
            app.WaitUntilShown(member.GetProperty("Profile").GetProperty("PIN").GetString());
        }

        [Fact]
        public void QrCodeIsVersionAccountTimeDeviceAndAHashOfThemWithTheSecret()
        {
            var secret = Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e");
            var model = new QRCodeModel { Version = "02", AccountId = 1234, AccountSecret = secret, DeviceId = "a1b2c3", Timestamp = new DateTime(2026, 12, 14, 9, 5, 7) };
            // The hash input uses the unpadded id "1234", the timestamp as MMddHHmmss
            // ("1214090507" for 14 December at 09:05:07), the Guid's default string form and the
            // device id.
            var hash = Convert.ToBase64String(SHA256.HashData(Encoding.ASCII.GetBytes("02" + "1234" + "1214090507" + secret + "a1b2c3")));
            // The code pads the id to 7 digits and appends the first 8 Base64 characters of the
            // hash: 2 + 7 + 10 + 6 + 8 = 33 characters.
            Assert.Equal("02" + "0001234" + "1214090507" + "a1b2c3" + hash.Substring(0, 8), model.GenerateCode());
            model.AccountSecret = null;
            // Without a secret, no code is produced.
            Assert.Null(model.GenerateCode());
        }

        /// <summary>
        /// Paints set modules as black (0) and all others as white (255) in row-major Gray8 pixels,
        /// at index y * Width + x, then hands the bitmap to ZXing's reader.
        /// </summary>
        private static string Decode(BitMatrix matrix)
        {
            var pixels = new byte[matrix.Width * matrix.Height];
            for (var y = 0; y < matrix.Height; y++)
                for (var x = 0; x < matrix.Width; x++)
                    pixels[y * matrix.Width + x] = matrix[x, y] ? (byte)0 : (byte)255;
            var source = new RGBLuminanceSource(pixels, matrix.Width, matrix.Height, RGBLuminanceSource.BitmapFormat.Gray8);
            return new MultiFormatReader().decode(new BinaryBitmap(new HybridBinarizer(source))).Text;
        }
    }
}
