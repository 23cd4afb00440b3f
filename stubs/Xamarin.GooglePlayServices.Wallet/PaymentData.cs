// Stand-in for Google Pay's PaymentData (a billing service that is not rebuilt): the Google Pay
// sheet is never shown on this device, so payment data exists only in an activity result that a
// test builds itself, as the token extra of the intent.
using Android.Content;

namespace Android.Gms.Wallet
{
    public class PaymentMethodToken : Java.Lang.Object
    {
        public PaymentMethodToken(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public class PaymentData : Java.Lang.Object
    {
        public const string ExtraName = "com.google.android.gms.wallet.PaymentData";

        private PaymentData(string token)
        {
            PaymentMethodToken = new PaymentMethodToken(token);
        }

        public PaymentMethodToken PaymentMethodToken { get; }

        public static PaymentData GetFromIntent(Intent data) =>
            data.GetStringExtra(ExtraName) is string token ? new PaymentData(token) : null;
    }
}
