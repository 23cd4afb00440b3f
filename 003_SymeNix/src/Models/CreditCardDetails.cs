using System;
using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// A saved payment card as exchanged with the backend. Number, Cvc and ExpiryDate are strings,
    /// so their formats are set by the backend, not checked here. CreditCardType is an integer code
    /// with no enum mapping in this class.
    /// </summary>
    public class CreditCardDetails
    {
        public CreditCardDetails()
        {
        }

        public CreditCardDetails(Guid? id = default(Guid?), bool? isDefault = default(bool?), string nameOnCard = default(string), string number = default(string), string cvc = default(string), string expiryDate = default(string), int? creditCardType = default(int?))
        {
            Id = id;
            IsDefault = isDefault;
            NameOnCard = nameOnCard;
            Number = number;
            Cvc = cvc;
            ExpiryDate = expiryDate;
            // Id is the Guid that Basket.CardId refers to when paying with this saved card.
            CreditCardType = creditCardType;
        }
    
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [JsonProperty(PropertyName = "Id")]
        public Guid? Id { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is default.
        /// </summary>
        /// <value><c>true</c> if this instance is default; otherwise, <c>false</c>.</value>
        [JsonProperty(PropertyName = "IsDefault")]
        public bool? IsDefault { get; set; }

        /// <summary>
        /// Gets or sets the name on the card.
        /// </summary>
        /// <value>The name on the card.</value>
        [JsonProperty(PropertyName = "NameOnCard")]
        public string NameOnCard { get; set; }

        /// <summary>
        /// Gets or sets the number.
        /// </summary>
        /// <value>The number.</value>
        [JsonProperty(PropertyName = "Number")]
        public string Number { get; set; }

        /// <summary>
        /// Gets or sets the CVC.
        /// </summary>
        /// <value>The CVC.</value>
        [JsonProperty(PropertyName = "Cvc")]
        public string Cvc { get; set; }

        /// <summary>
        /// Gets or sets the expiry date.
        /// </summary>
        /// <value>The expiry date.</value>
        [JsonProperty(PropertyName = "ExpiryDate")]
        public string ExpiryDate { get; set; }

        /// <summary>
        /// Gets or sets the type of the credit card.
        /// </summary>
        /// <value>The type of the credit card.</value>
        [JsonProperty(PropertyName = "CreditCardType")]
        public int? CreditCardType { get; set; }
    }
}
