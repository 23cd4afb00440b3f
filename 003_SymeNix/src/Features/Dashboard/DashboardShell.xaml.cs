/*
 * Builds the app's tabbed dashboard shell. It resolves a shared view model from the Prism
 * container, marks guest profiles, registers named routes for pages pushed over the tabs, and on
 * iOS rebinds the tab bar several times. The navigation overrides log every target to App Center
 * Analytics and cancel routes the profile state forbids. They also notify the view model when
 * leaving a location while the header is expanded. After arriving at a camera page, they start
 * capture on that page.
 */
using SymeNix.Controls;
using SymeNix.Features.AgeVerification;
using SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails;
using SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails;
using SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditEmailAddress;
using SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditMobileNumber;
using SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditName;
using SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditPassword;
using SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditPinNumber;
using SymeNix.Features.Home;
using SymeNix.Features.UpdateProfilePicture;
using Microsoft.AppCenter.Analytics;
using Prism.Ioc;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using SymeNix.Common.Enumerations;

namespace SymeNix.Features.Dashboard
{
    public partial class DashboardShell : Shell
    {
        /// <summary>
        /// Shared by the shell's bindings and its navigation guards; resolved once in the
        /// constructor and never replaced.
        /// </summary>
        private readonly DashboardShellViewModel _viewModel;
        /// <summary>
        /// x:Name of the CameraView that OnNavigated looks up on the document-photo, video and
        /// profile-photo pages.
        /// </summary>
        private const string CameraName = "Camera";

        public DashboardShell(bool isGuest)
        {
            InitializeComponent();

            _viewModel = Prism.PrismApplicationBase.Current.Container.Resolve<DashboardShellViewModel>();

            Shell.SetBackgroundColor(this, Color.FromHex("#801e3d"));
            // Guests are given the UploadSubmitted status and are not age verified, so
            // OnNavigating blocks routes containing "Login" and "Profile" for them.
            _viewModel.Profile.IsGuest = isGuest;

            if (_viewModel.Profile.IsGuest)
            {
                _viewModel.Profile.VerificationStatus = MobileVerificationStatus.UploadSubmitted;
                _viewModel.Profile.IsAgeVerified = false;
            }

            // Assigning BindingContext triggers OnBindingContextChanged, which starts
            // UpdateProfile on the view model; the ?. there covers any call made before _viewModel
            // is assigned.
            BindingContext = _viewModel;

            //General routings
            Routing.RegisterRoute("VerifyAgeTakeDocumentPhotoPage", typeof(VerifyAgeTakeDocumentPhotoPage));
            // These route names must match the EndsWith checks in OnNavigated, or capture is not
            // started when those pages appear.
            Routing.RegisterRoute("VerifyAgeTakeProfilePhotoPage", typeof(VerifyAgeTakeProfilePhotoPage));
            Routing.RegisterRoute("VerifyAgeTakeVideoPage", typeof(VerifyAgeTakeVideoPage));
            Routing.RegisterRoute("DashboardCommunicationPreferencesPage", typeof(DashboardCommunicationPreferencesPage));
            Routing.RegisterRoute("TopUpPage", typeof(TopUpPage));
            Routing.RegisterRoute("UpdateProfilePhotoPage", typeof(UpdateProfilePhotoPage));
            Routing.RegisterRoute("DashboardPaymentDetailsAddCardPage", typeof(DashboardPaymentDetailsAddCardPage));
            Routing.RegisterRoute("DashboardPaymentDetailsEditCardPage", typeof(DashboardPaymentDetailsEditCardPage));
            Routing.RegisterRoute("CheckOutPage", typeof(CheckOutPage));
            Routing.RegisterRoute("DashboardHelpPage", typeof(DashboardHelpPage));
            Routing.RegisterRoute("DashboardStudioPage", typeof(DashboardStudioPage));

            // Edit profile details
            Routing.RegisterRoute("EditProfileDetailsPage", typeof(EditProfileDetailsPage));
            Routing.RegisterRoute("EditNamePage", typeof(EditNamePage));
            Routing.RegisterRoute("EditMobileNumberPage", typeof(EditMobileNumberPage));
            Routing.RegisterRoute("EditEmailAddressPage", typeof(EditEmailAddressPage));
            Routing.RegisterRoute("EditPinNumberPage", typeof(EditPinNumberPage));
            Routing.RegisterRoute("EditPasswordPage", typeof(EditPasswordPage));
            Routing.RegisterRoute("RedeemVoucherPage", typeof(RedeemVoucherPage));

            if (Device.RuntimePlatform == Device.iOS)
            {
                //This is a hack for iOS only, it seems like the tab bar is using the incorrect theme and doesn't update after a period of time
                //refreshing bindings on completion of the 5 seconds I thought was a bit extreme. What we are doing here is some calls to reset at
                //seemingly arbitrary intervals in an attempt to "eventually" resolve the issue.
                for (var x = 100; x < 5000; x += 100)
                {
                    // The loop queues 49 work items with delays of 100, 200, … 4900 ms, and each
                    // one rebinds the tab bar once its delay elapses.
                    ThreadPool.QueueUserWorkItem(RefreshTabBarBindingsWithDelay, x);
                }
            }
        }

        /// <summary>
        /// Receives the delay boxed as object, which is the ThreadPool callback's state parameter,
        /// and unboxes it to milliseconds.
        /// </summary>
        private async void RefreshTabBarBindingsWithDelay(object delay)
        {
            await Task.Delay((int)delay);
            ResetTabBarBindings();
        }

        private void ResetTabBarBindings()
        {
            // Callers run on thread-pool threads, so the rebind is marshalled to the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Clearing first forces every tab bar binding to re-evaluate, because setting the
                // same instance again would not count as a change.
                TabBar.BindingContext = null;
                TabBar.BindingContext = _viewModel;
            });
        }

        protected override async void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            await (_viewModel?.UpdateProfile() ?? Task.CompletedTask);
        }

        protected override async void OnNavigating(ShellNavigatingEventArgs args)
        {
            // Logged before the guard below, so canceled navigations are tracked too.
            Analytics.TrackEvent($"ShellNavigation:{args.Target.Location.OriginalString}");

            // These are plain substring tests on the route. For a guest, "EditProfileDetailsPage"
            // and "UpdateProfilePhotoPage" both contain "Profile" and are canceled. While the user
            // is unverified, any route containing "Login" is canceled.
            if ((args.Target.Location.OriginalString.Contains("Login") && !_viewModel.Profile.IsAgeVerified)
                || (args.Target.Location.OriginalString.Contains("Profile") && _viewModel.Profile.IsGuest))
            {
                args.Cancel();
                return;
            }

            // Current is null on the shell's first navigation, when there is no tab being left.
            if (args.Current != null
                && _viewModel.IsHeaderExpanded)
            {
                _viewModel.RaiseTabChangingEvent();
            }

            base.OnNavigating(args);
        }

        protected override async void OnNavigated(ShellNavigatedEventArgs args)
        {
            base.OnNavigated(args);

            if (Device.RuntimePlatform == Device.iOS
                && (args.Current.Location.OriginalString.EndsWith("/Home") || args.Current.Location.OriginalString.EndsWith("Home")))
            {
                //This is a hack for iOS only, it seems like the tab bar is using the incorrect theme and doesn't update after a short period of time
                ResetTabBarBindings();
            }

            // Returns without touching the camera pages when there is no navigation stack to
            // inspect.
            if (Current?.Navigation?.NavigationStack is null)
            {
                return;
            }

            // The page just pushed is taken as the last entry of the current navigation stack.
            var page = Current.Navigation.NavigationStack.Last();

            if (args.Current.Location.OriginalString.EndsWith("/VerifyAgeTakeProfilePhotoPage"))
            {
                // The profile-photo page asks for camera permission through its view model before
                // capture. The other camera pages raise capture start on the named CameraView
                // directly.
                await (page.BindingContext as VerifyAgeTakeProfilePhotoPageViewModel)?.RequestCameraPermissionsAndStartCaptureAsync();
            }
            else if (args.Current.Location.OriginalString.EndsWith("/VerifyAgeTakeDocumentPhotoPage"))
            {
                // Returns without starting capture if the top page is not the expected
                // document-photo page.
                if (!(page is VerifyAgeTakeDocumentPhotoPage viewModel))
                {
                    return;
                }

                viewModel.FindByName<CameraView>(CameraName).RaiseCaptureStarted();
            }
            else if (args.Current.Location.OriginalString.EndsWith("/VerifyAgeTakeVideoPage"))
            {
                (page as VerifyAgeTakeVideoPage).FindByName<CameraView>(CameraName).RaiseCaptureStarted();
            }
            else if (args.Current.Location.OriginalString.EndsWith("/UpdateProfilePhotoPage"))
            {
                (page as UpdateProfilePhotoPage).FindByName<CameraView>(CameraName).RaiseCaptureStarted();
            }
        }
    }
}
