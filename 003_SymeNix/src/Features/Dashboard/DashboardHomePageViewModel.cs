/*
 * Backs the dashboard's home tab. It shows a background image and one featured offer, both taken
 * from the mobile settings, with a single button bound to BuyCommand. The constructor fills these
 * from the settings already held by the settings service. OnAppearing fetches fresh settings and
 * offers and then decides the button's mode again. In the normal mode the button buys the offer.
 * When the refer-a-friend flag is on and the user is logged in, the offer, the button text and the
 * command are all swapped for refer-a-friend ones. Each bindable setter raises a change
 * notification only when the value actually differs.
 */
using System;
using System.Linq;
using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Models;
using SymeNix.Services.Account;
using SymeNix.Services.Authentication;
using SymeNix.Services.UserInteraction;
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Plugin.Popups;
using Rg.Plugins.Popup.Contracts;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Color = System.Drawing.Color;

namespace SymeNix.Features.Dashboard
{
    public class DashboardHomePageViewModel : ViewModelBase
    {
        private readonly IEcommerceService _ecommerceService;
        private readonly IMobileSettingsService _mobileSettingsService;
        private string _backgroundImageUrl;
        private string _offerButtonText;
        private Offer _offer;
        private AnalyticsDelegateCommand _buyCommand;
        private AnalyticsDelegateCommand _onAppearingCommand;
        /// <summary>
        /// The default of 30 minutes is exposed through ImageCacheDuration, and nothing in this
        /// class changes it.
        /// </summary>
        private TimeSpan _imageCacheDuration = TimeSpan.FromMinutes(30);

        public DashboardHomePageViewModel(DashboardShellViewModel dashboardShellViewModel,
            IEcommerceService ecommerceService, INavigationService navigationService,
            IUserInteractionService userInteractionService, IMobileSettingsService mobileSettingsService) :
            base(navigationService, userInteractionService)
        {
            Title = "Home";
            _mobileSettingsService = mobileSettingsService;
            _ecommerceService = ecommerceService;
            Dashboard = dashboardShellViewModel;
            // Building this view model collapses the shared header on the dashboard shell.
            Dashboard.IsHeaderExpanded = false;
            BackgroundImageUrl = _mobileSettingsService.MobileSettings.HomeImageUrl;
            // The offer is looked up from the settings and offers already loaded, and OnAppearing
            // refreshes it after a new fetch.
            Offer = _ecommerceService.GetOfferById(_mobileSettingsService.MobileSettings.HomeOfferId);
            OfferButtonText = "Buy Now";
            OnAppearingCommand = new AnalyticsDelegateCommand(OnAppearing);
            BuyCommand = new AnalyticsDelegateCommand(Buy);

            // The authentication service is resolved from the application container here rather
            // than passed into the constructor.
            var authenticationService = PrismApplicationBase.Current.Container.Resolve<IAuthenticationService>();
            // Calling .Result blocks the calling thread until the login check's task completes.
            if (_mobileSettingsService.MobileSettings.IsHomeReferAFriendButtonActive && authenticationService.IsUserLoggedIn().Result)
            {
                // The placeholder offer replaces the configured offer, so the bound view shows the
                // refer text. With Buy no longer bound, this placeholder never reaches the basket.
                Offer = new Offer(0, true, "Refer a friend");
                OfferButtonText = "Refer a friend";
                BuyCommand = new AnalyticsDelegateCommand(ReferAFriend);
            }
        }
        
        public DashboardShellViewModel Dashboard { get; }


        public string BackgroundImageUrl
        {
            get => _backgroundImageUrl;
            set
            {
                // The ordinal comparison skips the notification when the same URL is assigned
                // again, for example on every OnAppearing with unchanged settings.
                if (String.Equals(_backgroundImageUrl, value, StringComparison.Ordinal)) return;
                _backgroundImageUrl = value;
                RaisePropertyChanged(nameof(BackgroundImageUrl));
            }
        }

        public string OfferButtonText
        {
            get => _offerButtonText;
            private set
            {
                if (String.Equals(_offerButtonText, value, StringComparison.Ordinal)) return;
                _offerButtonText = value;
                RaisePropertyChanged(nameof(OfferButtonText));
            }
        }

        public Offer Offer
        {
            get => _offer;
            set
            {
                // This uses Offer's own Equals, so whether a freshly looked-up offer counts as a
                // change depends on how Offer defines equality.
                if (Equals(_offer, value)) return;
                _offer = value;
                RaisePropertyChanged(nameof(Offer));
            }
        }

        public TimeSpan ImageCacheDuration
        {
            get => _imageCacheDuration;
            set
            {
                if (TimeSpan.Equals(_imageCacheDuration, value)) return;
                _imageCacheDuration = value;
                RaisePropertyChanged(nameof(ImageCacheDuration));
            }
        }

        #region commands
        
        public AnalyticsDelegateCommand BuyCommand
        {
            get => _buyCommand;
            set
            {
                if (Equals(_buyCommand, value)) return;
                _buyCommand = value;
                RaisePropertyChanged(nameof(BuyCommand));
            }
        }

        private async void Buy()
        {
            // Guests go to the Offers tab through an absolute Shell route instead of to checkout.
            if (Dashboard.Profile.IsGuest)
            {
                await Shell.Current.GoToAsync("///Offers");
            }
            else
            {
                // Filling the basket is the same as the popup's Buy, but this uses the featured
                // offer. Offer must be non-null here because its Headline is read.
                _ecommerceService.Basket.SelectedOffer = Offer;
                _ecommerceService.Basket.Name = Offer.Headline;
                var isOnPageAlready = Shell.Current.Navigation.NavigationStack?.LastOrDefault()?.GetType() == typeof(CheckOutPage);
                if (!isOnPageAlready) await Shell.Current.GoToAsync($"CheckOutPage");
            }
        }
        
        private async void ReferAFriend()
        {
            // The terms page is pushed straight onto the Shell navigation stack rather than
            // reached by a route.
            await Shell.Current.Navigation.PushAsync(new Tabs.Profile.ReferAFriend.ReferAFriendTermsAndConditionsPage());
        }

        public AnalyticsDelegateCommand OnAppearingCommand
        {
            get => _onAppearingCommand;
            set
            {
                if (Equals(_onAppearingCommand, value)) return;
                _onAppearingCommand = value;
                RaisePropertyChanged(nameof(OnAppearingCommand));
            }
        }

        private async void OnAppearing()
        {
            // The settings are awaited first because the image URL, the offer id and the refer
            // flag all come from them. GetOffers must finish before GetOfferById so that the
            // lookup sees the refreshed offer list.
            await _mobileSettingsService.GetMobileSettings();
            BackgroundImageUrl = _mobileSettingsService.MobileSettings.HomeImageUrl;
            await _ecommerceService.GetOffers(false);
            Offer = _ecommerceService.GetOfferById(_mobileSettingsService.MobileSettings.HomeOfferId);
            
            var authenticationService = PrismApplicationBase.Current.Container.Resolve<IAuthenticationService>();
            // As in the constructor, the offer, the button text and BuyCommand change together.
            if (_mobileSettingsService.MobileSettings.IsHomeReferAFriendButtonActive && authenticationService.IsUserLoggedIn().Result)
            {
                Offer = new Offer(0, true, "Refer a friend");
                OfferButtonText = "Refer a friend";
                BuyCommand = new AnalyticsDelegateCommand(ReferAFriend);
            }
            else
            {
                // This branch restores the normal buy mode if the refer-a-friend mode was set
                // earlier and no longer applies, for example after the flag is turned off or the
                // user logs out. Offer has already been reset above.
                OfferButtonText = "Buy Now";
                BuyCommand = new AnalyticsDelegateCommand(Buy);
            }
        }



        #endregion
    }
}
