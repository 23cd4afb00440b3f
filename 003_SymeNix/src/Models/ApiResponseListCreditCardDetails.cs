using System.Collections.Generic;
using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Envelope for the saved card list. Result may be null when no list was sent, rather than an
    /// empty list. Callers must handle both cases.
    /// </summary>
    public class ApiResponseListCreditCardDetails
    {
        public ApiResponseListCreditCardDetails()
        {
        }

        public ApiResponseListCreditCardDetails(IList<CreditCardDetails> result = default(IList<CreditCardDetails>), bool? isSuccess = default(bool?), string errorMessage = default(string))
        {
            Result = result;
            // IsSuccess is read-only to callers and can only be set here or through Json.NET using
            // the JsonProperty attribute.
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }
    
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        [JsonProperty(PropertyName = "Result")]
        public IList<CreditCardDetails> Result { get; set; }

        /// <summary>
        /// Gets is successfull.
        /// </summary>
        /// <value>The is success.</value>
        [JsonProperty(PropertyName = "IsSuccess")]
        public bool? IsSuccess { get; private set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        [JsonProperty(PropertyName = "ErrorMessage")]
        public string ErrorMessage { get; set; }
    }
}
