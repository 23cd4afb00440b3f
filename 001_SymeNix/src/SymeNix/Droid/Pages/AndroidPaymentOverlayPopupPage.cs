using SymeNix.Controls.Payment;
using Android.Content;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

namespace SymeNix.Droid.Pages
{
    public class AndroidPaymentOverlayPopupPage : PaymentOverlayPopupPage
    {
        public AndroidPaymentOverlayPopupPage(global::Android.App.Activity activity) : base()
        {
            var request = new WindowPaymentRequest();
            // The as cast yields null when the activity does not implement IPaymentGoogleRequest,
            // leaving Google Pay unset.
            request.GooglePayRequest = activity as IPaymentGoogleRequest;
            request.ApplePayRequest = null;

            PaymentRequest = request;
        }
    }
}
