/*
 * Runs a web checkout either in a Custom Tab, when the tabs service is found, or in a Forms
 * WebView supplied by the caller. On the WebView path, a Navigating handler waits for a URL ending
 * in success or cancel, hides the view and sets CheckoutCompleted. That setter unhooks the handler
 * and raises PropertyChanged, which is how listeners learn the result. The Custom Tab path
 * attaches no handler and never sets CheckoutCompleted here.
 */
using AndroidX.Browser.CustomTabs;
using SymeNix.Controls.Payment;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Android.Content;
using Xamarin.Forms.Platform.Android;

namespace SymeNix.Droid.Pages
{
    public class AndroidPaymentOverlayPopupPage : IPaymentOverlayPopupPage, System.ComponentModel.INotifyPropertyChanged
    {
        public AndroidPaymentOverlayPopupPage(global::Android.App.Activity activity)
        {
            var request = new WindowPaymentRequest();
            // The as cast leaves GooglePayRequest null when the activity does not implement
            // IPaymentGoogleRequest, and ApplePayRequest is always null here.
            request.GooglePayRequest = activity as IPaymentGoogleRequest;
            request.ApplePayRequest = null;

            PaymentRequest = request;
        }

        public WindowPaymentRequest PaymentRequest { get; set; }

        private WebView Browser { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "") 
        {
            this.RemoveNavigationHook();
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private bool? checkoutCompleted = null;
        public bool? CheckoutCompleted
        {
            get => this.checkoutCompleted;
            set
            {
                this.checkoutCompleted = value;
                // The event is raised even when the value is unchanged, and each raise first
                // unhooks the WebView handler, so one load reports at most once.
                this.NotifyPropertyChanged();
            }
        }

        public void LoadUrl(string url, WebView browser)
        {
            if (this.SupportsChromeCustomTabs())
            {
                if (!(Xamarin.Forms.Forms.Context is Android.App.Activity))
                    return;

                var builder = new CustomTabsIntent.Builder();
                // Forms colour channels run from 0 to 1 and are scaled to bytes: for example, 0.5
                // × 255 = 127.5, which is cast to 127. Alpha is fully opaque.
                builder.SetToolbarColor(new Android.Graphics.Color((byte)(Common.Constants.CustomColors.Zaltedex.R * 255), (byte)(Common.Constants.CustomColors.Zaltedex.G * 255), (byte)(Common.Constants.CustomColors.Zaltedex.B * 255), (byte)255).ToArgb());
                builder.EnableUrlBarHiding();

                var customTabsIntent = builder.Build();

                // From API 30 on, SetFlags replaces any earlier flags with NoHistory, and ClearTop
                // and NewTask are then added.
                if (Android.OS.Build.VERSION.SdkInt > Android.OS.BuildVersionCodes.Q)
                {
                    customTabsIntent.Intent.SetFlags(Android.Content.ActivityFlags.NoHistory);
                    customTabsIntent.Intent.AddFlags(Android.Content.ActivityFlags.ClearTop);
                    customTabsIntent.Intent.AddFlags(Android.Content.ActivityFlags.NewTask);
                }

                customTabsIntent.LaunchUrl(Forms.Context, Android.Net.Uri.Parse(url));
            }
            else
            {
                // A checkout left before success or cancel (by Back) still hooks its browser and
                // its popup's listeners: both are let go before this one starts.
                if (this.Browser != null)
                    this.RemoveNavigationHook();
                // Clearing every subscriber means only listeners that subscribe after this call
                // hear this checkout's result.
                this.PropertyChanged = null;
                this.Browser = browser;
                Browser.Navigating += Web_Navigating;
                Browser.Source = url;
            }

        }

        public bool SupportsChromeCustomTabs()
        {
            var serviceIntent = new Android.Content.Intent("android.support.customtabs.action.CustomTabsService");
            serviceIntent.SetPackage("com.android.chrome");
            var resolveInfos = Forms.Context.PackageManager.QueryIntentServices(serviceIntent, 0);
            // True when at least one service answers the Custom Tabs action inside the single
            // package set on the intent; a null or empty list sends callers to the WebView.
            return resolveInfos != null && resolveInfos.Count > 0;
        }

        public void RemoveNavigationHook() => this.Browser.Navigating -= Web_Navigating;

        private void Web_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Matching is by suffix only, so ".../success" gives true and ".../cancel" gives
            // false. A URL with a query string after the word matches neither, and that navigation
            // goes ahead unchanged.
            if (e.Url.EndsWith("success") || e.Url.EndsWith("cancel"))
            {
                this.Browser.IsVisible = false;

                if (e.Url.EndsWith("success"))
                    this.CheckoutCompleted = true;
                else if (e.Url.EndsWith("cancel"))
                    this.CheckoutCompleted = false;
            }
        }
    }
}
