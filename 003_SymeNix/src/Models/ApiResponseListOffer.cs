using System.Collections.Generic;
using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Envelope for the offer list. When the JSON omits Result, the list stays null, so callers
    /// must guard before enumerating it.
    /// </summary>
    public class ApiResponseListOffer
    {
        public ApiResponseListOffer()
        {
        }

        public ApiResponseListOffer(IList<Offer> result = default(IList<Offer>), bool? isSuccess = default(bool?), string errorMessage = default(string))
        {
            Result = result;
            // The private setter means IsSuccess changes only through this constructor or JSON
            // deserialization.
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }
    
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        [JsonProperty(PropertyName = "Result")]
        public IList<Offer> Result { get; set; }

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
