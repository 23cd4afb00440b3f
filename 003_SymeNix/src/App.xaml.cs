/*
 * Starts the Prism/Xamarin.Forms app on a DryIoc container and decides its first screen.
 * RegisterTypes runs first. It registers the singleton services, the shared API client, the
 * page/view-model pairs and the AutoMapper maps, so OnInitialized can resolve services from the
 * container. OnInitialized starts App Center and makes sure a device id is stored. It then checks
 * the running version against a minimum from the server and opens either the update-needed page or
 * the home page. Later, resuming the app refreshes the dashboard, and incoming app links can open
 * the checkout confirmation page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using AutoMapper;

using SymeNix.Common.Config;
using SymeNix.Constants;
using SymeNix.Controls;
using SymeNix.Features;
using SymeNix.Features.AgeVerification;
using SymeNix.Features.AgeVerification.Services;
using SymeNix.Features.Dashboard;
using SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails;
using SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditEmailAddress;
using SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditMobileNumber;
using SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditName;
using SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditPassword;
using SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditPinNumber;
using SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails;
using SymeNix.Features.Dashboard.Tabs.Profile.ReferAFriend;
using SymeNix.Features.ForgottenPassword;
using SymeNix.Features.ForgottenPassword.Services;
using SymeNix.Features.Home;
using SymeNix.Features.Login;
using SymeNix.Features.Register;
using SymeNix.Features.Register.Pages.Complete_Registration;
using SymeNix.Features.Register.Services;
using SymeNix.Features.UpdateProfilePicture;
using SymeNix.Models;
using SymeNix.Services.Account;
using SymeNix.Services.Authentication;
using SymeNix.Services.Authentication.DelegatingHandlers;
using SymeNix.Services.NetworkConnectivity;
using SymeNix.Services.SecureSettings;
using SymeNix.Services.Settings;
using SymeNix.Services.UserInteraction;
using SymeNix.ViewModels;

using DryIoc;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Distribute;

using Prism;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Plugin.Popups;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using static SymeNix.Extensions.INavigationServiceExtensions;

namespace SymeNix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class App : PrismApplication
	{
		#region Constructors

		/// <summary>
		/// Passes a null initializer, so no platform-specific registrations are added.
		/// </summary>
		public App () : this(null) { }

		/// <summary>
		/// Platform projects pass their initializer here, so Prism can add their platform
		/// registrations to the same container.
		/// </summary>
		public App (IPlatformInitializer initializer) : base(initializer) { }

		#endregion

		#region Overrides

		/// <summary>
		/// This is async void because it overrides a void method. Any exception after the first
		/// await is not seen by Prism. The order below matters: XAML resources load before any page
		/// is built, App Center starts before analytics events are sent, and version tracking
		/// starts before VersionTracking.CurrentVersion is read.
		/// </summary>
		protected override async void OnInitialized ()
		{
			InitializeComponent();
			InitializeAppCenter();

			// Xamarin.Essentials expects Track to be called once at startup before the version
			// history or CurrentVersion is read.
			VersionTracking.Track();

			// Gives the window a blank page while the version check and navigation run.
			Prism.PrismApplicationBase.Current.MainPage = new ContentPage();

			// Preferences returns the empty default when the key is absent. A missing or
			// whitespace-only id is replaced by a new GUID and saved, so later launches reuse the
			// same id.
			var deviceId = Preferences.Get(PreferencesKeys.DeviceId, string.Empty);
			if (string.IsNullOrWhiteSpace(deviceId))
			{
				deviceId = Guid.NewGuid().ToString();
				Preferences.Set(PreferencesKeys.DeviceId, deviceId);
			}

			await NavigateToFirstPage();
		}

		private async Task NavigateToFirstPage ()
		{
			// The update page ends the flow. Only an up-to-date or unchecked app reaches the
			// extension that picks the home page.
			var isOutOfDate = await VersionOutOfDate();

			if (isOutOfDate)
			{
				await NavigationService.NavigateToUpdateNeededPage();
				return;
			}

			await NavigationService.AutoNavigateToAppropriateHomePage();
		}

		private async Task<bool> VersionOutOfDate ()
		{
			// With no internet access the check is skipped and the app counts as up to date, so
			// offline users are never blocked.
			if (!PrismApplicationBase.Current.Container.Resolve<IConnectivityService>().HasInternetAccess)
				return false;

			var mobileSettingsService = PrismApplicationBase.Current.Container.Resolve<IMobileSettingsService>();

			// The fetched settings are read back from the service's MobileSettings property, not
			// from this call's return value.
			await mobileSettingsService.GetMobileSettings();
			var isVersionOutOfDate = false;
			if (Device.RuntimePlatform == Device.iOS)
			{
				try
				{
					// iOS compares dotted versions with System.Version. For example, minimum 2.1.0
					// against current 2.0.5 gives true, so the app is out of date. A minimum of
					// 2.1 is lower than a current 2.1.0, because the missing build part counts as
					// -1.
					var currentMinimumVersion = new Version(mobileSettingsService.MobileSettings.IOSMinAppVersion);
					var currentAppVersion = new Version(VersionTracking.CurrentVersion);

					if (currentMinimumVersion > currentAppVersion)
					{
						isVersionOutOfDate = true;
					}
				}
				catch (Exception ex)
				{
					// A null, empty or malformed version string throws here. The error is logged
					// as an analytics event and the app is treated as up to date instead of
					// failing startup.
					Analytics.TrackEvent($"{nameof(VersionOutOfDate)}: iOS: {ex.GetType()} {ex.Message}");
					isVersionOutOfDate = false;
				}
			}
			else
			{
				try
				{
					// Android compares whole integer build numbers. For example, minimum 42
					// against build 41 means out of date. Dotted text such as 1.2 fails int.Parse
					// and goes to the catch below.
					var currentMinimumVersion = int.Parse(mobileSettingsService.MobileSettings.AndroidMinAppVersion);
					var currentAppVersion = int.Parse(AppInfo.BuildString);

					if (currentMinimumVersion > currentAppVersion)
					{
						isVersionOutOfDate = true;
					}
				}
				catch (Exception ex)
				{
					// This has the same fallback as iOS: a parse failure is logged and the app
					// does not count as out of date.
					Analytics.TrackEvent($"{nameof(VersionOutOfDate)}: Android: {ex.GetType()} {ex.Message}");
					isVersionOutOfDate = false;
				}
			}
			return isVersionOutOfDate;
		}

		private static void InitializeAppCenter ()
		{
			// App Center accepts one string with a secret for each platform, separated by
			// semicolons. It uses the entry for the platform the app is running on.
			var appCenterParameters = $"android={ZaltedexConfig.MsAppCenterSecretAndroid};" +
									  $"ios={ZaltedexConfig.MsAppCenterSecretiOS};";

			// Turns on analytics, crash reporting and in-app distribution together. The analytics
			// events in the version check depend on this having run.
			AppCenter.Start(appCenterParameters, new Type[] { typeof(Analytics), typeof(Crashes), typeof(Distribute) });
		}

		protected override void RegisterTypes (IContainerRegistry containerRegistry)
		{
			// Services must be registered first, because RegisterServices itself resolves
			// IApiKeyService from the container while building the API client.
			RegisterServices(containerRegistry);
			RegisterPages(containerRegistry);
			RegisterViewModels(containerRegistry);

			ConfigureAutoMapper(containerRegistry);
		}

		private static void RegisterServices (IContainerRegistry containerRegistry)
		{
			containerRegistry.RegisterPopupNavigationService();
			// Each service is a singleton, so every view model that resolves one shares the same
			// instance and state.
			containerRegistry.RegisterSingleton<IAuthenticationService, AuthenticationService>();
			containerRegistry.RegisterSingleton<ISettingsService, SettingsService>();
			containerRegistry.RegisterSingleton<IMobileSettingsService, MobileSettingsService>();
			containerRegistry.RegisterSingleton<ISecureSettingsService, SecureSettingsService>();
			containerRegistry.RegisterSingleton<IConnectivityService, ConnectivityService>();
			containerRegistry.RegisterSingleton<IRegistrationService, RegistrationService>();
			containerRegistry.RegisterSingleton<IEcommerceService, EcommerceService>();
			containerRegistry.RegisterSingleton<IAgeVerificationService, AgeVerificationService>();
			containerRegistry.RegisterSingleton<IUserInteractionService, UserInteractionService>();

			containerRegistry.RegisterSingleton<IApiKeyService, ApiKeyService>();
			containerRegistry.RegisterSingleton<IResetPasswordService, ResetPasswordService>();
			containerRegistry.RegisterSingleton<IAccountService, AccountService>();
			containerRegistry.RegisterSingleton<IStudioService, StudioService>();

			containerRegistry.RegisterSingleton<DashboardShellViewModel>();

			// The client is built once, here at registration time. It is given a delegating
			// handler that holds the resolved key service and the name apiKey, and every request
			// goes through that handler.
			var client = new SymeNixClient(
				new Uri(ZaltedexConfig.ApiBaseUrl),
				new System.Net.Http.DelegatingHandler[]
				{
					new PskHeaderInjector(containerRegistry.GetContainer().Resolve<IApiKeyService>(), "apiKey")
				}
			);

			// Registering the built instance means every consumer of ISymeNixClient shares this
			// one client and its handler.
			containerRegistry.RegisterInstance<ISymeNixClient>(client);
		}

		private static void RegisterViewModels (IContainerRegistry containerRegistry)
		{
			containerRegistry.RegisterSingleton<DashboardShellViewModel>();
		}

		private static void RegisterPages (IContainerRegistry containerRegistry)
		{
			// Each call pairs a page with its view model, so Prism navigation by page name creates
			// both and binds them.
			containerRegistry.RegisterForNavigation<DashboardShell, DashboardShellViewModel>();
			containerRegistry.RegisterForNavigation<AgeVerificationRejectedPopupPage, AgeVerificationRejectedPopupPageViewModel>();
			containerRegistry.RegisterForNavigation<AgeVerificationRequiredPopupPage, AgeVerificationRequiredPopupPageViewModel>();
			containerRegistry.RegisterForNavigation<BuyOfferPopupPage, BuyOfferPopupPageViewModel>();

			containerRegistry.RegisterForNavigation<CheckOutConfirmationPage, CheckOutConfirmationPageViewModel>();
			containerRegistry.RegisterForNavigation<CheckOutPage, CheckOutPageViewModel>();
			containerRegistry.RegisterForNavigation<ConfirmCardDeletionPopupPage, ConfirmCardDeletionPopupPageViewModel>();
			// This page is registered without an explicit view model type, as is
			// WebOverlayPopupPage below.
			containerRegistry.RegisterForNavigation<ZaltedexNavigationPage>();
			containerRegistry.RegisterForNavigation<DashboardCommunicationPreferencesPage, DashboardCommunicationPreferencesPageViewModel>();
			containerRegistry.RegisterForNavigation<DashboardFindAStudioPage, DashboardFindAStudioPageViewModel>();
			containerRegistry.RegisterForNavigation<DashboardHelpPage, DashboardHelpPageViewModel>();
			containerRegistry.RegisterForNavigation<DashboardHomePage, DashboardHomePageViewModel>();

			containerRegistry.RegisterForNavigation<DashboardOffersPage, DashboardOffersPageViewModel>();

			containerRegistry.RegisterForNavigation<DashboardPaymentDetailsAddCardPage, DashboardPaymentDetailsAddCardPageViewModel>();
			containerRegistry.RegisterForNavigation<DashboardPaymentDetailsDisplayCardsPage, DashboardPaymentDetailsDisplayCardsPageViewModel>();
			containerRegistry.RegisterForNavigation<DashboardPaymentDetailsEditCardPage, DashboardPaymentDetailsEditCardPageViewModel>();

			containerRegistry.RegisterForNavigation<DashboardProfilePage, DashboardProfilePageViewModel>();
			containerRegistry.RegisterForNavigation<DashboardSignInPage, DashboardSignInPageViewModel>();
			containerRegistry.RegisterForNavigation<DashboardStudioPage, DashboardStudioPageViewModel>();
			containerRegistry.RegisterForNavigation<DialogPopupPage, DialogPopupPageViewModel>();

			containerRegistry.RegisterForNavigation<EditEmailAddressPage, EditEmailAddressPageViewModel>();
			containerRegistry.RegisterForNavigation<EditMobileNumberPage, EditMobileNumberPageViewModel>();
			containerRegistry.RegisterForNavigation<EditNamePage, EditNamePageViewModel>();
			containerRegistry.RegisterForNavigation<EditPasswordPage, EditPasswordPageViewModel>();
			containerRegistry.RegisterForNavigation<EditPinNumberPage, EditPinNumberPageViewModel>();
			containerRegistry.RegisterForNavigation<EditProfileDetailsPage, EditProfileDetailsPageViewModel>();

			containerRegistry.RegisterForNavigation<EmailNotVerifiedPage, EmailNotVerifiedPageViewModel>();
			containerRegistry.RegisterForNavigation<ForgottenPasswordPage, ForgottenPasswordPageViewModel>();
			containerRegistry.RegisterForNavigation<HomePage, HomePageViewModel>();
			containerRegistry.RegisterForNavigation<LoginPage, LoginPageViewModel>();
			containerRegistry.RegisterForNavigation<MessagePopupPage, MessagePopupPageViewModel>();

			containerRegistry.RegisterForNavigation<RedeemVoucherPage, RedeemVoucherViewModel>();

			containerRegistry.RegisterForNavigation<ReferAFriendConfirmationPage, ReferAFriendConfirmationPageViewModel>();
			containerRegistry.RegisterForNavigation<ReferAFriendMobileNumberPage, ReferAFriendMobileNumberPageViewModel>();
			containerRegistry.RegisterForNavigation<ReferAFriendTermsAndConditionsPage, ReferAFriendTermsAndConditionsPageViewModel>();

			containerRegistry.RegisterForNavigation<RegisterCompleteRegistrationPage, EmailNotVerifiedPageViewModel>();
			containerRegistry.RegisterForNavigation<RegisterMobilePage, RegisterMobilePageViewModel>();
			containerRegistry.RegisterForNavigation<RegisterPersonalDetailsPage, RegisterPersonalDetailsPageViewModel>();
			containerRegistry.RegisterForNavigation<RegisterRegistrationCompletedPage, RegisterRegistrationCompletedPageViewModel>();

			containerRegistry.RegisterForNavigation<RegisterSetPasswordPage, RegisterSetPasswordPageViewModel>();
			containerRegistry.RegisterForNavigation<RegisterTermsAndConditionsPage, RegisterTermsAndConditionsPageViewModel>();

			containerRegistry.RegisterForNavigation<TopUpPage, TopUpPageViewModel>();
			containerRegistry.RegisterForNavigation<TypesOfIdPopupPage, TypesOfIdPopupPageViewModel>();
			containerRegistry.RegisterForNavigation<UpdateNeededPage, UpdateNeededPageViewModel>();

			containerRegistry.RegisterForNavigation<UpdateProfilePhotoPage, UpdateProfilePhotoPageViewModel>();
			containerRegistry.RegisterForNavigation<VerifyAgeTakeDocumentPhotoPage, VerifyAgeTakeDocumentPhotoPageViewModel>();
			containerRegistry.RegisterForNavigation<VerifyAgeTakeProfilePhotoPage, VerifyAgeTakeProfilePhotoPageViewModel>();
			containerRegistry.RegisterForNavigation<VerifyAgeTakeVideoPage, VerifyAgeTakeVideoPageViewModel>();
			containerRegistry.RegisterForNavigation<VerifyLaterPopupPage, VerifyLaterPopupPageViewModel>();
			containerRegistry.RegisterForNavigation<VerifyMobilePage, VerifyMobilePageViewModel>();
			containerRegistry.RegisterForNavigation<WebOverlayPopupPage>();

		}

		private static void ConfigureAutoMapper (IContainerRegistry containerRegistry)
		{
			// The maps are defined once and checked when the configuration is built. Only the
			// mapper made from it is registered.
			var config = new MapperConfiguration(cfg =>
			{
				cfg.CreateMap<RegistrationDetailsViewModel, CreateAccountPayload>();
				cfg.CreateMap<AgeVerificationAttempt, AgeVerificationAttemptPayload>();
				cfg.CreateMap<GetProfileResult, SymeNix.Services.Account.ProfileViewModel>();
				// Turns stored four-digit expiry text into display form by putting a slash at
				// index 2, so 1225 becomes 12/25. A value shorter than two characters makes Insert
				// throw.
				cfg.CreateMap<CreditCardDetails, CreditCardViewModel>()
				   .ForMember(dest => dest.ExpiryDate, opts => opts.MapFrom(x => x.ExpiryDate.Insert(2, "/")));
				// Reverses the display formatting before card data is sent back. 12/25 becomes
				// 1225, and a number typed with spaces, such as 1234 5678, becomes 12345678.
				cfg.CreateMap<CreditCardViewModel, CreditCardDetails>()
				   .ForMember(dest => dest.ExpiryDate, opts => opts.MapFrom(x => x.ExpiryDate.Replace("/", string.Empty)))
				   .ForMember(dest => dest.Number, opts => opts.MapFrom(x => x.Number.Replace(" ", string.Empty)));
			});

			// A single mapper instance is shared by every class that resolves IMapper.
			containerRegistry.RegisterInstance(config.CreateMapper() as IMapper);
		}

		/// <summary>
		/// The profile and mobile settings are refreshed only when a Shell is showing and its
		/// binding context is the dashboard view model. Otherwise the null-conditional calls do
		/// nothing.
		/// </summary>
		protected override void OnResume ()
		{
			(Shell.Current?.BindingContext as DashboardShellViewModel)?.UpdateProfile();
			(Shell.Current?.BindingContext as DashboardShellViewModel)?.UpdateMobileSettings();
			base.OnResume();
		}

		/// <summary>
		/// Two link forms are handled. Links whose host ends with the app's domain carry their
		/// status in the query string. Other links carry the checkout outcome in the host itself.
		/// </summary>
		protected override void OnAppLinkRequestReceived(Uri uri)
		{
			if (uri.Host.EndsWith("zaltedex.example", StringComparison.OrdinalIgnoreCase))
			{
				if (uri.Query != null)
				{
					// A bare question mark or a one-character query is skipped, because at least
					// two characters must remain after the ? is removed.
					if (uri.Query.Replace("?", "").Length > 1)
					{
						foreach (var query in uri.Query.Replace("?", "").Split('&'))
						{
							// The key is the text before the first =. The value is the part
							// between the first and second =, so a=b=c gives the value b, and a
							// pair with no = gives an empty value.
							var key = query.Split('=')[0];
							var value = query.Contains("=") ? query.Split('=')[1] : string.Empty;

							if (key == "checkoutStatus")
							{
								if (value == "success")
								{
									// The push is sent to the main thread because page navigation
									// must happen on the UI thread. A false argument is passed to
									// the confirmation page.
									Device.BeginInvokeOnMainThread(async () => { await Shell.Current.Navigation.PushAsync(new CheckOutConfirmationPage(false)); return; });
								}
							}
							else
							{
								Device.BeginInvokeOnMainThread(async () => { var dashboardHomePage = new SymeNix.Features.Dashboard.DashboardHomePage(); return; });
							}
						}
					}
				}
				Device.BeginInvokeOnMainThread(async () => { var dashboardHomePage = new SymeNix.Features.Dashboard.DashboardHomePage(); return; });
			}
			else
			{
				// For the other link form, checkoutstatussuccess opens the confirmation page and
				// checkoutstatuscancel does nothing.
				if (uri.Host == "checkoutstatussuccess")
				{
					Device.BeginInvokeOnMainThread(async () => { await Shell.Current.Navigation.PushAsync(new CheckOutConfirmationPage(false)); return; });
				}
				else if (uri.Host != "checkoutstatuscancel")
				{
					Device.BeginInvokeOnMainThread(async () => { var dashboardHomePage = new SymeNix.Features.Dashboard.DashboardHomePage(); return; });
				}
			}
		}


		#endregion
	}
}
