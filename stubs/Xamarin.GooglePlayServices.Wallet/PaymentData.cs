// Stand-in for Google Pay's PaymentData (a billing service that is not rebuilt): the simulated
// Google Pay sheet returns no payment data, so nothing is ever paid through it.
using Android.Content;

namespace Android.Gms.Wallet
{
    public class PaymentMethodToken : Java.Lang.Object
    {
        public string Token { get; set; }
    }

    public class PaymentData : Java.Lang.Object
    {
        public PaymentMethodToken PaymentMethodToken { get; set; }

        public static PaymentData GetFromIntent(Intent data) => null;
    }
}
