using System.ComponentModel;
using Xamarin.Forms;

namespace SymeNix.Controls.Payment
{
    /// <summary>The platform's way of showing a hosted checkout page and reporting how it ended.</summary>
    public interface IPaymentOverlayPopupPage : INotifyPropertyChanged
    {
        bool? CheckoutCompleted { get; }

        void LoadUrl(string url, WebView browser);

        bool SupportsChromeCustomTabs();

        void RemoveNavigationHook();
    }

    public class PaymentMethod
    {
        public PaymentMethod(string name, string iconResource, bool isSelected, double iconScale)
        {
            Name = name;
            IsSelected = isSelected;
        }

        public string Name { get; }

        public bool IsSelected { get; set; }
    }

    /// <summary>The token the Google Pay sheet returns.</summary>
    public class GooglePayPaymentData
    {
        public string id { get; set; }
    }

    /// <summary>A platform's Google Pay request: on Android, the activity that starts it.</summary>
    public interface IPaymentGoogleRequest
    {
    }

    /// <summary>The wallet payments a platform offers; a missing one is null.</summary>
    public class WindowPaymentRequest
    {
        public IPaymentGoogleRequest GooglePayRequest { get; set; }

        public object ApplePayRequest { get; set; }
    }
}
