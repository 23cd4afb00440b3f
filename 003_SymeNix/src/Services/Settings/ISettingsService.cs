/*
 * Cached copies of the mobile settings, profile, offers, promos, saved cards and studios, shared
 * between services and view models, with Clear to drop them all.
 */
using System.Collections.Generic;
using SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails;
using SymeNix.Models;
using SymeNix.Services.Account;

namespace SymeNix.Services.Settings
{
    public interface ISettingsService
    {
        MobileSettings MobileSettings { get; set; }

        ProfileViewModel Profile { get; set; }

        IEnumerable<Offer> Offers { get; set; }

        IEnumerable<Promo> Promos { get; set; }

        IEnumerable<CreditCardViewModel> SavedCards { get; set; }

        IEnumerable<StudioSummary> Studios { get; set; }

        void Clear();
    }
}
