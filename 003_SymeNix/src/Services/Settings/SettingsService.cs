/*
 * Each property is stored in Xamarin.Essentials preferences under its own name. The setter
 * serializes the value to JSON with Newtonsoft, and the getter deserializes it on every read. Each
 * get therefore returns a fresh object, and changes made to it are not saved until it is assigned
 * back. Clear removes every name in Keys.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails;
using SymeNix.Models;
using SymeNix.Services.Account;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace SymeNix.Services.Settings
{
    /// <summary>
    /// The last values fetched from the API, kept as JSON in the device's preferences so they
    /// survive a restart. Nothing stored reads as an empty profile, settings and lists.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        /// <summary>
        /// These must match the property names exactly, since CallerMemberName makes each
        /// property's name its key, and a property left out here would survive Clear.
        /// </summary>
        private static readonly string[] Keys = { nameof(MobileSettings), nameof(Profile), nameof(Offers), nameof(Promos), nameof(SavedCards), nameof(Studios) };

        public MobileSettings MobileSettings
        {
            get => Get<MobileSettings>() ?? new MobileSettings();
            set => Set(value);
        }

        public ProfileViewModel Profile
        {
            get => Get<ProfileViewModel>() ?? new ProfileViewModel();
            set => Set(value);
        }

        public IEnumerable<Offer> Offers
        {
            // Any IEnumerable that is assigned is serialized as a JSON array, so reading it back
            // as a List works whatever collection type was stored.
            get => Get<List<Offer>>() ?? new List<Offer>();
            set => Set(value);
        }

        public IEnumerable<Promo> Promos
        {
            get => Get<List<Promo>>() ?? new List<Promo>();
            set => Set(value);
        }

        public IEnumerable<CreditCardViewModel> SavedCards
        {
            get => Get<List<CreditCardViewModel>>() ?? new List<CreditCardViewModel>();
            set => Set(value);
        }

        public IEnumerable<StudioSummary> Studios
        {
            get => Get<List<StudioSummary>>() ?? new List<StudioSummary>();
            set => Set(value);
        }

        public void Clear()
        {
            foreach (var key in Keys)
                Preferences.Remove(key);
        }

        /// <summary>
        /// CallerMemberName fills key with the calling property's name, so the Profile getter reads
        /// the "Profile" key. A missing key returns null, which the property turns into an empty
        /// default.
        /// </summary>
        private static T Get<T>([CallerMemberName] string key = null) where T : class
        {
            var json = Preferences.Get(key, null);
            return json == null ? null : JsonConvert.DeserializeObject<T>(json);
        }

        private static void Set(object value, [CallerMemberName] string key = null)
        {
            // Assigning null removes the key, so the next read gives the empty default rather than
            // deserializing a stored JSON null.
            if (value == null)
                Preferences.Remove(key);
            else
                Preferences.Set(key, JsonConvert.SerializeObject(value));
        }
    }
}
