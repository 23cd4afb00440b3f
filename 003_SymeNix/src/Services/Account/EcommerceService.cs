/*
 * Keeps the app's offer list, featured offer, promos and shopping basket, loading offers and
 * promos from the API, caching them in the settings service, and sending the basket to the API for
 * payment. The constructor fills offers and promos from the settings cache, so they have values
 * before any network call. GetOffers and GetPromos refresh those values when there is internet
 * access, and fall back to the cache when the API reports failure. Offers always pass through
 * SetOffers, which picks the featured offer and orders or filters the rest. The checkout methods
 * read the shared Basket and copy its values into a new request object for each call.
 */
using AutoMapper;
using SymeNix.Models;
using SymeNix.Services.Ecommerce;
using SymeNix.Services.NetworkConnectivity;
using SymeNix.Services.Settings;
using SymeNix.Services.UserInteraction;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SymeNix.Services.Account
{
	public class EcommerceService : IEcommerceService, INotifyPropertyChanged
	{
		readonly ISymeNixClient _apiClient;
		readonly ISettingsService _settingsService;
        readonly IConnectivityService _connectivityService;
        readonly IUserInteractionService _userInteractionService;
        readonly IMapper _mapper;
        /// <summary>
        /// Holds the list produced by SetOffers, not the raw API list: the featured offer is either
        /// moved to the front or removed.
        /// </summary>
        IEnumerable<Offer> offers;
        IEnumerable<Promo> promos;
        Offer featuredOffer;
        /// <summary>
        /// Starts as an empty basket, so checkout code can read Basket before any page replaces it.
        /// </summary>
        BasketViewModel basket = new BasketViewModel();

        public EcommerceService(ISymeNixClient apiClient, ISettingsService settingsService, IConnectivityService connectivityService, IUserInteractionService userInteractionService, IMapper mapper)
        {
            _apiClient = apiClient;
            _settingsService = settingsService;
            _connectivityService = connectivityService;
            this._userInteractionService = userInteractionService;
            this._mapper = mapper;

            // Offers go through SetOffers so that FeaturedOffer is set from the cached list too;
            // promos need no such step and are assigned directly.
            SetOffers(_settingsService.Offers);
            Promos = _settingsService.Promos;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the offers.
        /// </summary>
        /// <value>The offers.</value>
        public IEnumerable<Offer> Offers
        {
            get
            {
                return offers;
            }
            set
            {
                if (Object.Equals(Offers, value))
                {
                    return;
                }
                offers = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the promos.
        /// </summary>
        /// <value>The promos.</value>
        public IEnumerable<Promo> Promos
        {
            get
            {
                return promos;
            }
            set
            {
                if (Object.Equals(Promos, value))
                {
                    return;
                }
                promos = value;
                OnPropertyChanged();
            }
        }

        public Offer FeaturedOffer
        {
            get
            {
                return featuredOffer;
            }
            set
            {
                if (Object.Equals(featuredOffer, value))
                {
                    return;
                }
                featuredOffer = value;
                OnPropertyChanged();
            }
        }

        public BasketViewModel Basket
        {
            get
            {
                return basket;
            }
            set
            {
                if (Object.Equals(basket, value))
                {
                    return;
                }
                basket = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets offers from the api 
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<Offer>> GetOffers(bool hideFeaturedOrFirstTimeOffer = false)
		{
            // Without internet access the offers already in memory are returned as they are, so
            // hideFeaturedOrFirstTimeOffer has no effect on that path.
            if (_connectivityService.HasInternetAccess)
            {
                // Runs on a thread-pool thread, so the property setters called inside raise
                // PropertyChanged off the main thread.
                await Task.Run(async () =>
                {
                    try
                    {
                        var response = await _apiClient.Ecommerce.GetOffersAsync();

                        if (response.IsSuccess == true)
                        {
                            // OrderByDescending on a bool puts true before false, so primary
                            // offers come first and the rest keep their API order.
                            var orderedOffers = response.Result.OrderByDescending(x => x.IsPrimaryOffer);
                            // The cache is written before SetOffers, so it keeps every offer,
                            // including one that SetOffers may hide from Offers.
                            _settingsService.Offers = orderedOffers;
                            SetOffers(orderedOffers, hideFeaturedOrFirstTimeOffer);
                        }
                        else
                        {
                            // Reapplies the cached list with the current hide flag, so the caller
                            // still gets a filtered list when the API call fails.
                            SetOffers(_settingsService.Offers, hideFeaturedOrFirstTimeOffer);
                            await _userInteractionService.ShowErrorMessagePopupAsync("We were unable to retrieve the latest offers. The displayed offers may not be current.");
                        }
                    }
                    catch (Exception exc)
                    {
                        // Only the exception path switches to the main thread for the popup; in
                        // that case Offers is not reassigned and keeps its previous value.
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await _userInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(exc);
                        });
                    }
                });
            }

            // Returned after the background work has finished, so this is the list set on the
            // success or failure path.
            return Offers;
        }

        /// <summary>
        /// Gets the promos.
        /// </summary>
        /// <returns>The promos.</returns>
        public async Task<IEnumerable<Promo>> GetPromos()
        {
            if (_connectivityService.HasInternetAccess)
            {
                await Task.Run(async () =>
                {
                    try
                    {
                        var response = await _apiClient.Ecommerce.GetPromosAsync();

                        if (response.IsSuccess == true)
                        {
                            // Unlike offers, promos are cached exactly as the API returns them,
                            // with no reordering.
                            Promos = response.Result;
                            _settingsService.Promos = Promos;
                        }
                        else
                        {
                            Promos = _settingsService.Promos;
                            await _userInteractionService.ShowErrorMessagePopupAsync("We were unable to retrieve the latest promos. The displayed promos may not be current.");
                        }
                    }
                    catch (Exception exc)
                    {
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await _userInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(exc);
                        });
                    }
                });
            }

            return Promos;
        }

        /// <summary>
        /// A null list gives a null FeaturedOffer and null Offers, because every step uses the
        /// null-conditional operator.
        /// </summary>
        private void SetOffers(IEnumerable<Offer> orderedOffers, bool hideFeaturedOrFirstTimeOffer = false)
        {
            // A first-time offer with a featured image wins over a primary offer with one; an
            // offer with no image is never featured, so FeaturedOffer can be null.
            FeaturedOffer = orderedOffers?.FirstOrDefault(x => x.IsFirstTimeOffer == true && string.IsNullOrWhiteSpace(x.OfferFeaturedImageUrl) == false)
                            ?? orderedOffers?.FirstOrDefault(x => x.IsPrimaryOffer == true && string.IsNullOrWhiteSpace(x.OfferFeaturedImageUrl) == false);

            // Example: with [A primary, B, C first-time with an image], C is featured; without
            // hiding, OrderBy on x != FeaturedOffer sorts false before true and is stable, giving
            // [C, A, B]; with hiding the result is [A, B].
            var remainingOffers = hideFeaturedOrFirstTimeOffer == false
                ? orderedOffers?.OrderBy(x => x != FeaturedOffer)
                : orderedOffers?.Where(x => x != FeaturedOffer);

            Offers = remainingOffers;
        }

		/// <summary>
		/// Validates the code.
		/// </summary>
		/// <returns>The code.</returns>
		/// <param name="code">Code.</param>
		public async Task<ApiResponseVoucherCode> ValidateVoucherCode(string code)
		{
			// Only forwards the call; the voucher amount and code are not copied into Basket here.
			return await _apiClient.Ecommerce.ValidateVoucherCodeAsync(code);
		}

		/// <summary>
		/// Checks the out basket.
		/// </summary>
		/// <returns>The out basket.</returns>
		public async Task<ApiResponse> CheckOutBasket()
		{
            // The null-conditional reads leave CardId, Cvc and OfferId null when no card or offer
            // is selected; the name is not sent on this path.
            return await _apiClient.Ecommerce.ProcessBasketAsync(new Models.Basket
            {
				AmountToPay = Basket.AmountToPay,
                CardId = Basket.SelectedCard?.Id,
                Cvc = Basket.SelectedCard?.Cvc,
                OfferId = Basket.SelectedOffer?.OfferId,
                TopUpCreditAmount = Basket.TopUpAmount,
                VoucherAmount = Basket.VoucherAmount,
                VoucherCode = Basket.VoucherCode,
                StripeToken = Basket.StripeToken
			});
        }

        /// <summary>
        /// Vouchers only payment.
        /// </summary>
        /// <returns>The only payment.</returns>
        public async Task<HttpResponseMessage> VoucherOnlyPayment()
		{
            // Sends only the amounts, offer and voucher, with no card, CVC, token or name, and
            // returns the raw HTTP response rather than a parsed API response.
            return await _apiClient.Ecommerce.VoucherOnlyPayment(new Models.Basket
            {
                AmountToPay = Basket.AmountToPay,
                OfferId = Basket.SelectedOffer?.OfferId,
                TopUpCreditAmount = Basket.TopUpAmount,
                VoucherAmount = Basket.VoucherAmount,
                VoucherCode = Basket.VoucherCode
            });
        }

        /// <summary>
        /// Creates the checkout session.
        /// </summary>
        /// <returns>The checkout session.</returns>
        public async Task<ApiResponseCheckoutSession> CreateCheckoutSession()
		{
            // Same fields as CheckOutBasket plus Basket.Name.
            return await _apiClient.Ecommerce.CreateCheckoutSessionAsync(new Models.Basket
            {
                AmountToPay = Basket.AmountToPay,
                CardId = Basket.SelectedCard?.Id,
                Cvc = Basket.SelectedCard?.Cvc,
                OfferId = Basket.SelectedOffer?.OfferId,
                TopUpCreditAmount = Basket.TopUpAmount,
                VoucherAmount = Basket.VoucherAmount,
                VoucherCode = Basket.VoucherCode,
                StripeToken = Basket.StripeToken,
                Name = Basket.Name
            });
        }

        /// <summary>
        /// Gets the offer by identifier.
        /// </summary>
        /// <returns>The offer by identifier.</returns>
        /// <param name="id">Identifier.</param>
        public Offer GetOfferById(long? id)
        {
            if (id == null)
            {
                return null;
            }

            // Looks in the settings cache rather than in Offers, so it still finds an offer that
            // SetOffers hid as featured.
            return _settingsService.Offers?.FirstOrDefault(x => x.OfferId == id);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the name of the calling property when no name is passed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
