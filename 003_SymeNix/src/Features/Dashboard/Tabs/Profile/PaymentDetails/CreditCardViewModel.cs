/*
 * Holds one payment card's editable fields and selection flags, and derives its display label,
 * icon resource path and description text from the card type and number.
 */
using System;
using SymeNix.Common.Enumerations;

namespace SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails
{
    public class CreditCardViewModel
    {
        public const string NumberSeparator = " ";
        public const string ExpiryDateSeparator = "/";

        public bool IsSelected { get; set; }
        public bool IsNewCard { get; set; }

        public Guid Id { get; set; }

        public bool IsDefault { get; set; }

        public string NameOnCard { get; set; }
        public string Number { get; set; }
        public string Cvc { get; set; }

        public string ExpiryDate { get; set; }

        public CreditCardType CreditCardType { get; set; }

        /// <summary>
        /// Any type other than Visa or Mastercard, including enum values added later, falls back to
        /// the generic "Card" label.
        /// </summary>
        public string CreditCardTypeName => CreditCardType switch
        {
            CreditCardType.Visa => "Visa card",
            CreditCardType.Mastercard => "Mastercard",
            _ => "Card"
        };

        /// <summary>
        /// Icon paths follow the same three-way mapping as the name, with the generic card icon as
        /// the fallback.
        /// </summary>
        public string CreditCardTypeIcon => CreditCardType switch
        {
            CreditCardType.Visa => "resource://SymeNix.Assets.Svg.Icons.Payment.Visa.svg",
            CreditCardType.Mastercard => "resource://SymeNix.Assets.Svg.Icons.Payment.Mastercard.svg",
            _ => "resource://SymeNix.Assets.Svg.Icons.Payment.Card.svg"
        };

        /// <summary>
        /// Number is appended unchanged, so a Visa card with Number "4242" reads "Visa card ending
        /// **4242".
        /// </summary>
        public string CreditCardDescription => CreditCardTypeName + " ending **" + Number;
    }
}
