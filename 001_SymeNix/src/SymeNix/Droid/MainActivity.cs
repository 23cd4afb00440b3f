/*
 * Hosts the whole Forms app in one portrait, single-task activity that also accepts https links
 * under one path and two custom-scheme checkout links. OnCreate sets the bar layouts, starts the
 * plugins and Forms, then loads App with AndroidInitializer, whose registrations read the activity
 * that CrossCurrentActivity was given earlier in OnCreate. Back presses go first to open popups,
 * then to the Shell stack, with a fallback to the Home route. Google Pay results come back through
 * OnActivityResult and reach shared code only as MessagingCenter messages.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Wallet;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using SymeNix.Features.Dashboard;
using FFImageLoading.Forms.Platform;
using Plugin.CurrentActivity;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Prism;
using Prism.Ioc;
using Acr.UserDialogs;
using Android.Widget;
using Xamarin.Forms.Maps.Android;
using SymeNix.Controls;
using SymeNix.Controls.Payment;
using SymeNix.Sources;
using System;
using SymeNix.Droid.Pages;
using Xamarin.Forms.Internals;
using ZXing.Net.Mobile.Forms.Android;
using Xamarin.CommunityToolkit.Extensions;

namespace SymeNix.Droid
{
    [Activity(Label = "Zaltedex", Icon = "@mipmap/ic_launcher", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    [IntentFilter(new[] { Intent.ActionView, },
        DataScheme = "https",
        DataHost = "www.zaltedex.example",
        DataPathPrefix = "/symenixapp",
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        AutoVerify = true)]
    [IntentFilter(new[] { Intent.ActionView, },
        DataScheme = "zaltedex",
        DataHost = "checkoutstatussuccess",
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        AutoVerify = true)]
    [IntentFilter(new[] { Intent.ActionView, },
        DataScheme = "zaltedex",
        DataHost = "checkoutstatuscancel",
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        AutoVerify = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            #region [- Tab bar and toolbar layouts -]
            // The layout resources are assigned before base.OnCreate so they are in place when the
            // base activity sets up its tab bar and toolbar.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            #endregion
            
            base.OnCreate(savedInstanceState);

            #region [- Plugins and status bar -]
            Popup.Init(this);
            // This must run before LoadApplication below, because AndroidInitializer registers
            // CrossCurrentActivity.Current.Activity, which Init points at this activity.
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);
            Xamarin.FormsMaps.Init(this, savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            CachedImageRenderer.Init(true);
            CachedImageRenderer.InitImageViewHandler();
            UserDialogs.Init(() => this);
            // SetStatusBarColor exists only from API 21, so older devices keep the theme's colour.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window.SetStatusBarColor( global::Android.Graphics.Color.Argb(255, 137, 32, 66)); // status bar colour
            }
            #endregion
            
           

            
            LoadApplication(new App(new AndroidInitializer()));

        }

        public override async void OnBackPressed()
        {
            // With a popup open, back goes to the top popup, which the library closes instead of
            // leaving the page.
            if (Popup.SendBackPressed(null))
            {
            }
            else
            {
                try
                {
                    if (Xamarin.Forms.Shell.Current == null)
                    {
                        base.OnBackPressed();
                    }
                    else
                    {
                        // Pops without animation, and a pop that throws lands in the catch below,
                        // which picks a fallback instead of leaving the activity.
                        await Xamarin.Forms.Shell.Current.Navigation.PopAsync(false);
                    }
                }
                catch (InvalidOperationException)
                {
                    // A guest already on the Home tab gets a fresh App, which rebuilds the Shell
                    // and its state. Anyone else is sent to the absolute //Home route without
                    // animation.
                    if (App.Current.Container.Resolve<DashboardShellViewModel>().Profile.IsGuest 
                        && Xamarin.Forms.Shell.Current?.CurrentItem?.CurrentItem?.Title == "Home")
                    {
                        LoadApplication(new App(new AndroidInitializer()));
                    }
                    else
                    {
                        await Xamarin.Forms.Shell.Current.GoToAsync("//Home", false);
                    }
                }
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Essentials gets the grant results first so its pending permission requests can
            // finish, then the base activity handles them too.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Only request code 504 is handled, and a result that is not Ok or that carries no
            // data is dropped without any message.
            if (requestCode == 504)
            {
                if (resultCode != Result.Ok) return;
                if (null == data) return;

                var paymentData = PaymentData.GetFromIntent(data);
                if (paymentData != null)
                {
                    // The token is a JSON string whose id is sent with "StripeTokenReceived". If
                    // it deserialises to null, "StripePaymentValidationFailed" is sent instead. A
                    // null PaymentData sends nothing at all.
                    GooglePayPaymentData googlePayTokenData = Newtonsoft.Json.JsonConvert.DeserializeObject<GooglePayPaymentData>(paymentData.PaymentMethodToken.Token);
                    if(googlePayTokenData != null)
                        MessagingCenter.Send(PrismApplicationBase.Current, "StripeTokenReceived", googlePayTokenData.id);
                    else
                        MessagingCenter.Send(PrismApplicationBase.Current, "StripePaymentValidationFailed");
                }
            }
        }
    }

    public class AndroidInitializer : IPlatformInitializer
    {
        /// <summary>
        /// Prism calls this while the App passed to LoadApplication is being constructed, so the
        /// Activity registered is whichever one is current at that moment.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registered as a singleton, so one popup page serves the whole app lifetime; its
            // constructor takes the current Activity, which is registered for it.
            containerRegistry.RegisterInstance(CrossCurrentActivity.Current.Activity);
            containerRegistry.RegisterSingleton<IPaymentOverlayPopupPage, AndroidPaymentOverlayPopupPage>();
        }
    }
}
