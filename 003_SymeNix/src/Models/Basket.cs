using System;
using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Purchase request body. It combines an offer or credit top-up with an optional voucher and a
    /// payment source, either a saved card with CVC or a Stripe token. Every field is nullable, so
    /// unset parts serialize as null.
    /// </summary>
    public class Basket
    {
        public Basket()
        {
        }

        public Basket(long? offerId = default(long?), string voucherCode = default(string), Guid? cardId = default(Guid?), string cvc = default(string), double? topUpCreditAmount = default(double?), double? voucherAmount = default(double?), double? amountToPay = default(double?), string stripeToken = default(string), string name = default(string))
        {
            OfferId = offerId;
            VoucherCode = voucherCode;
            CardId = cardId;
            Cvc = cvc;
            TopUpCreditAmount = topUpCreditAmount;
            VoucherAmount = voucherAmount;
            AmountToPay = amountToPay;
            StripeToken = stripeToken;
            Name = name;
        }
    
        /// <summary>
        /// Gets or sets the offer identifier.
        /// </summary>
        /// <value>The offer identifier.</value>
        [JsonProperty(PropertyName = "OfferId")]
        public long? OfferId { get; set; }

        /// <summary>
        /// Gets or sets the voucher code.
        /// </summary>
        /// <value>The voucher code.</value>
        [JsonProperty(PropertyName = "VoucherCode")]
        public string VoucherCode { get; set; }

        /// <summary>
        /// Gets or sets the card identifier.
        /// </summary>
        /// <value>The card identifier.</value>
        [JsonProperty(PropertyName = "CardId")]
        public Guid? CardId { get; set; }

        /// <summary>
        /// Gets or sets the cvc.
        /// </summary>
        /// <value>The cvc.</value>
        [JsonProperty(PropertyName = "Cvc")]
        public string Cvc { get; set; }

        /// <summary>
        /// Gets or sets the top up credit amount.
        /// </summary>
        /// <value>The top up credit amount.</value>
        [JsonProperty(PropertyName = "TopUpCreditAmount")]
        public double? TopUpCreditAmount { get; set; }

        /// <summary>
        /// Gets or sets the voucher amount.
        /// </summary>
        /// <value>The voucher amount.</value>
        [JsonProperty(PropertyName = "VoucherAmount")]
        public double? VoucherAmount { get; set; }

        /// <summary>
        /// Gets or sets the amount to pay.
        /// </summary>
        /// <value>The amount to pay.</value>
        [JsonProperty(PropertyName = "AmountToPay")]
        public double? AmountToPay { get; set; }

        /// <summary>
        /// Gets or sets the stripe token.
        /// </summary>
        /// <value>The stripe token.</value>
        [JsonProperty(PropertyName = "StripeToken")]
        public string StripeToken { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
    }
}
