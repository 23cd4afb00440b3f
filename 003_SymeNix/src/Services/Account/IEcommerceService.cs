/*
 * Offers, promos, the featured offer and the basket, with change notification so views can follow
 * them. It also validates vouchers, makes voucher-only payments and creates checkout sessions.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Threading.Tasks;
using SymeNix.Models;
using SymeNix.Services.Ecommerce;

namespace SymeNix.Services.Account
{
    public interface IEcommerceService : INotifyPropertyChanged
    {
        IEnumerable<Offer> Offers { get; set; }

        IEnumerable<Promo> Promos { get; set; }

        Offer FeaturedOffer { get; set; }

        BasketViewModel Basket { get; set; }

        Task<IEnumerable<Offer>> GetOffers(bool hideFeaturedOrFirstTimeOffer = false);

        Task<IEnumerable<Promo>> GetPromos();

        Task<ApiResponseVoucherCode> ValidateVoucherCode(string code);

        Task<HttpResponseMessage> VoucherOnlyPayment();

        Task<ApiResponseCheckoutSession> CreateCheckoutSession();

        Offer GetOfferById(long? id);
    }
}
