/*
 * Drives the app through buying credit: paying an offer on the hosted checkout page, taking
 * vouchers off the basket, passing a Google Pay result back to checkout, choosing a top-up amount,
 * and redeeming a gift card on its own page. A last theory checks the basket sum with no app
 * running. Each UI test starts its own RunningApp and seeds or inspects its backend through test/
 * endpoints. Most tests start from AtCheckoutOfTheHomeOffer, which leaves checkout showing £30.00.
 * Payments reads back the payment sessions the backend holds, so a test can see whether a tap
 * created one and for how much.
 */
using System.Linq;
using System.Net.Http.Json;
using System.Text.Json;
using Android.App;
using Android.Content;
using Android.Gms.Wallet;
using SymeNix.Features;
using SymeNix.Features.Dashboard;
using SymeNix.Models;
using SymeNix.Services.Ecommerce;
using Xamarin.Forms;
using Xunit;

namespace SymeNix.Tests
{
    /// <summary>Jobs: top up, check out and pay, a voucher at checkout, redeem a voucher, payment results.</summary>
    [Collection("app")]
    public class PaymentTests
    {
        /// <summary>
        /// The mobile setting and the member are posted before Launch, so both are in place when
        /// the app starts. The caller owns the returned app and must dispose it.
        /// </summary>
        private static RunningApp AtCheckoutOfTheHomeOffer()
        {
            var app = new RunningApp();
            app.Post("test/mobile-settings", new { IsHomeReferAFriendButtonActive = false });
            app.CreateMember("sam@example.com", "password1", "07700900200");
            app.Launch().SignIn("sam@example.com", "password1");
            app.WaitUntilShown("Buy Now");
            app.Tap("Buy Now");
            app.Screen<CheckOutPage>();
            // Waiting for the £30.00 total, and not just the page, means the offer has loaded
            // before a test taps Buy or types a voucher.
            app.WaitUntilShown("Order Total: £30.00");
            return app;
        }

        /// <summary>
        /// Blocks on Result. The tests take Last() of this array as the session the most recent Buy
        /// opened.
        /// </summary>
        private static JsonElement[] Payments(RunningApp app) =>
            app.Backend.GetFromJsonAsync<JsonElement[]>("test/payments").Result;

        [Fact]
        public void MemberPaysOnTheHostedCheckoutAndIsCredited()
        {
            using var app = AtCheckoutOfTheHomeOffer();
            // The first two Buy taps are backed out of, once with Cancel and once with the device
            // Back key, and each must return to checkout before the third is followed through.
            app.Tap("Buy");
            app.Screen<PaymentOverlayPopupPage>();
            app.Tap("Cancel");
            app.Screen<CheckOutPage>();
            app.Tap("Buy");
            app.Screen<PaymentOverlayPopupPage>();
            app.Device.Back();
            app.Screen<CheckOutPage>();

            app.Tap("Buy");
            app.Screen<PaymentOverlayPopupPage>();
            // The session opened by the third Buy carries the offer's 30, and the screen must hold
            // a web view on the backend's checkout/{Id} for that same payment.
            var payment = Payments(app).Last();
            Assert.Equal(30, payment.GetProperty("Amount").GetDouble());
            Assert.Contains($"web {app.BackendUrl}checkout/{payment.GetProperty("Id").GetString()}", app.Describe());
            // With nothing paid after 1.5 seconds, the overlay must still be on top, so the popup
            // does not close by itself before payment.
            System.Threading.Thread.Sleep(1500);
            Assert.IsType<PaymentOverlayPopupPage>(app.Top);
            // Only marking the session paid on the backend moves the app on to confirmation. The
            // dashboard then shows the offer's 60 minutes and no credits.
            app.Post($"test/payments/{payment.GetProperty("Id").GetString()}/pay", new { });

            app.Screen<CheckOutConfirmationPage>();
            app.Tap("Awesome!");
            app.Screen<DashboardHomePage>();
            app.WaitUntilShown("60 minutes · 0 credits");
        }

        [Fact]
        public void VoucherIsCheckedTakenOffAndPaysAWholeBasket()
        {
            using var app = AtCheckoutOfTheHomeOffer();
            // GIFT5 is worth 50, more than the £30 total. The voucher entry is found by its
            // MaxLength of 5.
            app.Post("test/vouchers", new { Code = "GIFT5", Amount = 50 });
            bool VoucherEntry(InputView e) => e is Entry entry && entry.MaxLength == 5;
            // The three-character "GIF" is refused on length first, then the well-formed but
            // unknown "WRONG" is refused as invalid.
            app.Type(VoucherEntry, "GIF");
            app.Tap("Redeem");
            app.WaitUntilShown("The gift card/voucher code must be 5 characters long");
            app.Tap("Dismiss");
            app.Type(VoucherEntry, "WRONG");
            app.Tap("Redeem");
            app.WaitUntilShown("This gift card/voucher code is not valid");
            app.Tap("Dismiss");
            // PART1, worth 10, takes the total from £30.00 to £20.00.
            app.Post("test/vouchers", new { Code = "PART1", Amount = 10 });
            app.Type(VoucherEntry, "PART1");
            app.Tap("Redeem");
            app.WaitUntilShown("Order Total: £20.00");
            // Used up elsewhere before Buy: the session is refused and the server says why.
            app.AsMember("sam@example.com", "password1").Post("api/Ecommerce/VoucherOnlyPayment", new { TopUpCreditAmount = 10, VoucherCode = "PART1" });
            app.Tap("Buy");
            app.ExpectMessage("not valid or has already been used");
            // Remove drops the spent PART1. GIFT5's 50 covers the whole £30, and the total stops
            // at £0.00 instead of going negative.
            app.Tap("Remove");
            app.Type(VoucherEntry, "GIFT5");
            app.Tap("Redeem");
            app.WaitUntilShown("Order Total: £0.00");
            // After Remove the total is back to £30.00, and Redeem with nothing retyped applies
            // GIFT5 again, so the entry keeps the code.
            app.Tap("Remove");
            app.WaitUntilShown("Order Total: £30.00");
            app.Tap("Redeem");
            app.WaitUntilShown("Order Total: £0.00");

            // With £0.00 to pay, Buy goes straight to confirmation without a payment session, so
            // Payments stays empty. The 10 credits come from the voucher-only payment for PART1
            // posted with the member's key.
            app.Tap("Buy");
            app.Screen<CheckOutConfirmationPage>();
            app.WaitUntilShown("Your voucher has been redeemed");
            app.Tap("Awesome!");
            app.Screen<DashboardHomePage>();
            app.WaitUntilShown("60 minutes · 10 credits");
            Assert.Empty(Payments(app));
        }

        [Fact]
        public void GooglePayTokenRunsTheCheckoutAgainAndAMissingOneIsRefused()
        {
            using var app = AtCheckoutOfTheHomeOffer();
            // Builds the wallet result intent whose PaymentData extra carries the token text.
            // "null" fails validation, and the JSON with an id passes.
            Intent Result(string token) => new Intent("com.google.android.gms.wallet.ACTION_PAYMENT_DATA").PutExtra(PaymentData.ExtraName, token);
            // The checkout page listens for wallet results once it has loaded what it shows.
            Assert.True(app.Device.WaitFor(() =>
            {
                // The result is delivered again on each WaitFor poll, because one sent before the
                // page listens has no effect. Polling stops once the failure message shows.
                app.Device.DeliverActivityResult(504, Android.App.Result.Ok, Result("null"));
                return app.Shows("The selected payment method failed to validate.");
            }));
            app.Tap("Dismiss");
            // A valid token runs the checkout again: the hosted overlay opens and exactly one
            // payment session exists.
            app.Device.DeliverActivityResult(504, Android.App.Result.Ok, Result("{\"id\":\"tok_visa\"}"));
            app.Screen<PaymentOverlayPopupPage>();
            Assert.Single(Payments(app));
        }

        [Fact]
        public void TopUpByAnAmountChecksOutThatManyCredits()
        {
            using var app = AtCheckoutOfTheHomeOffer();
            app.Device.Back();
            app.Screen<DashboardHomePage>();
            app.Tap("Top up");
            app.Screen<TopUpPage>();
            // Next with no amount is refused. +£10 then + shows £11, so + adds one pound, and
            // Reset clears it so that +£20 alone leaves 20.
            app.Tap("Next");
            app.WaitUntilShown("You must select a top-up amount before you continue.");
            app.Tap("Dismiss");
            app.Tap("+£10");
            app.Tap("+");
            app.WaitUntilShown("£11");
            app.Tap("Reset");
            app.Tap("+£20");
            app.Tap("Next");
            app.Screen<CheckOutPage>();
            // The top-up checkout counts one credit per pound: 20 Credits for £20.00.
            app.WaitUntilShown("20 Credits");
            app.WaitUntilShown("Order Total: £20.00");
        }

        [Fact]
        public void GiftCardRedeemedOnItsPageCreditsTheMemberOnce()
        {
            using var app = new RunningApp();
            app.CreateMember("sam@example.com", "password1", "07700900200");
            app.Post("test/vouchers", new { Code = "GIFT9", Amount = 25 });
            app.Launch().SignIn("sam@example.com", "password1");
            // A local function, so the same steps run twice against one voucher.
            void Redeem()
            {
                app.Tap("Redeem voucher");
                app.Screen<RedeemVoucherPage>();
                app.Type(e => e is Entry entry && entry.MaxLength == 5, "GIFT9");
                app.Tap("Redeem");
            }
            Redeem();
            app.Screen<CheckOutConfirmationPage>();
            // The amount rolls in one digit a label.
            Assert.True(app.Device.WaitFor(() => string.Concat(app.Texts()).Contains("credited with25Credits")));
            app.Tap("Awesome!");
            app.Screen<DashboardHomePage>();
            // GIFT9's 25 becomes 25 credits, with 0 minutes because no offer was bought.
            app.WaitUntilShown("0 minutes · 25 credits");

            // The second redeem of the same code is refused, so the voucher credits the member
            // only once.
            Redeem();
            app.WaitUntilShown("This gift card/voucher code is not valid or has already been used.");
            app.Tap("Dismiss");
            app.WaitUntilShown("U+F156");
        }

        /// <summary>
        /// Worked rows: with an offer, the amount is its cost less the voucher, floored at zero (30
        /// − 5 = 25; 30 − 50 gives 0), and the top-up is ignored. Without an offer it is the top-up
        /// less the voucher (20 − 5 = 15).
        /// </summary>
        [Theory]
        [InlineData(null, 20, 5, 15)]
        [InlineData(30d, 20, 5, 25)]
        [InlineData(30d, 0, 50, 0)]
        public void BasketPaysTheOfferElseTheTopUpLessTheVoucher(double? offerCost, double topUp, double voucher, double toPay)
        {
            var basket = new BasketViewModel { TopUpAmount = topUp, VoucherAmount = voucher };
            if (offerCost != null)
                basket.SelectedOffer = new Offer { Cost = offerCost, Value = 60, BalanceType = 7 };
            Assert.Equal(toPay, basket.AmountToPay);
            // IsOfferCheckOut follows only whether SelectedOffer was set.
            Assert.Equal(offerCost != null, basket.IsOfferCheckOut);
        }
    }
}
