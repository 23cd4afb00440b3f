/*
 * Backs the dashboard's offers page. When the page appears it loads offers and then promos through
 * the ecommerce service. It exposes commands that open a purchase popup for an offer, open a web
 * overlay for a promo when the device is online, or navigate to registration. Every settable
 * property skips PropertyChanged when the new value equals the old one. The constructor wires all
 * four commands and sets state on the dashboard shell passed in, so that shell must not be null.
 */
using System;
using Acr.UserDialogs;
using SymeNix.Commands;
using SymeNix.Extensions;
using SymeNix.Extensions.Types;
using SymeNix.Features.Register;
using SymeNix.Models;
using SymeNix.Services.Account;
using SymeNix.Services.UserInteraction;
using FFImageLoading.Forms;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using CacheType = FFImageLoading.Cache.CacheType;

namespace SymeNix.Features.Dashboard {
	public class DashboardOffersPageViewModel : Common.ViewModels.ViewModelBase {
		private IEcommerceService ecommerceService;
		public IEcommerceService EcommerceService {
			get => ecommerceService;
			set {
				// This equality guard keeps bindings from being notified when the same service is
				// assigned again.
				if (Equals(ecommerceService, value)) {
					return;
				}
				ecommerceService = value;
				OnPropertyChanged(nameof(EcommerceService));
			}
		}

		private DashboardShellViewModel dashboard;

		public DashboardShellViewModel Dashboard {
			get => dashboard;
			set {
				if (Equals(dashboard, value)) {
					return;
				}
				dashboard = value;
				OnPropertyChanged(nameof(Dashboard));
			}
		}

		public DashboardOffersPageViewModel(DashboardShellViewModel dashboardShellViewModel, 
										 IEcommerceService ecommerceService, 
										 INavigationService navigationService,
										 IUserInteractionService userInteractionService) : base(navigationService, userInteractionService) {
			Title = "Offers";
			EcommerceService = ecommerceService;
			Dashboard = dashboardShellViewModel;
			// This runs once, when the view model is constructed, not each time the page appears,
			// and it writes to the shell object passed in.
			Dashboard.IsHeaderExpanded = false;
			OnAppearingCommand = new AnalyticsDelegateCommand(OnAppearing);
			BuyOfferCommand = new AnalyticsDelegateCommand<Offer>(BuyOffer);
			ViewPromoCommand = new AnalyticsDelegateCommand<Promo>(ViewPromo);
			RegisterCommand = new AnalyticsDelegateCommand(Register);
		} 

		private DelegateCommand onAppearingCommand;
		public DelegateCommand OnAppearingCommand {
			get => onAppearingCommand; 
			set {
				if (Equals(onAppearingCommand, value)) {
					return;
				}
				onAppearingCommand = value;
				OnPropertyChanged(nameof(OnAppearingCommand));
			}
		}

		/// <summary>
		/// Offers and promos are awaited in sequence, so promos are requested only after the offers
		/// call completes. Because the method is async void, nothing is returned to the command
		/// that invoked it.
		/// </summary>
		private async void OnAppearing() {
			await EcommerceService.GetOffers(true);
			await EcommerceService.GetPromos();
		}

		public TimeSpan ImageCacheDuration {
			get => imageCacheDuration;
			set {
				if (TimeSpan.Equals(imageCacheDuration, value)) {
					return;
				}
				imageCacheDuration = value;
				OnPropertyChanged(nameof(ImageCacheDuration));
			}
		}

		/// <summary>
		/// The default is 30 minutes. The setter above raises PropertyChanged only when a different
		/// span is assigned.
		/// </summary>
		private TimeSpan imageCacheDuration = TimeSpan.FromMinutes(30);

		private AnalyticsDelegateCommand<Offer> buyOfferCommand;
		public AnalyticsDelegateCommand<Offer> BuyOfferCommand {
			get => buyOfferCommand;
			set {
				if (Equals(BuyOfferCommand, value)) {
					return;
				}

				buyOfferCommand = value;
				OnPropertyChanged(nameof(BuyOfferCommand));
			}
		}

		private async void BuyOffer(Offer offer) {
			// A new popup instance carrying the tapped offer is pushed on every invocation.
			await PopupNavigation.Instance.PushAsync(new BuyOfferPopupPage(offer));
		}

		private AnalyticsDelegateCommand<Promo> viewPromoCommand;
		public AnalyticsDelegateCommand<Promo> ViewPromoCommand {
			get => viewPromoCommand;
			set {
				if (Equals(ViewPromoCommand, value)) {
					return;
				}

				viewPromoCommand = value;
				OnPropertyChanged(nameof(ViewPromoCommand));
			}
		}

		private async void ViewPromo(Promo offer) {
			// The overlay opens only when the connectivity check returns false. The promo's Url
			// has the mobile-view query string appended before it is passed to the overlay.
			if (await UserInteractionService.WarnUserIfNoConnectivityAsync() == false)
				await PopupNavigation.Instance.PushAsync(new WebOverlayPopupPage(offer.Url.AddMobileViewQueryString()));
		}

		private AnalyticsDelegateCommand registerCommand;
		public AnalyticsDelegateCommand RegisterCommand {
			get => registerCommand;
			set {
				if (Equals(registerCommand, value)) {
					return;
				}
				registerCommand = value;
				OnPropertyChanged(nameof(RegisterCommand));
			}
		}

		/// <summary>
		/// Navigation goes through the NavigateToRegistrationPage extension on the injected
		/// navigation service.
		/// </summary>
		private async void Register() {
			await NavigationService.NavigateToRegistrationPage();
		}
	}
}
