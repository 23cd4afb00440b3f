using System.Collections.Generic;
using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Envelope for the promo list. Result is null, not empty, when the backend sends no list, and
    /// IsSuccess is null when absent.
    /// </summary>
    public class ApiResponseListPromo
    {
        public ApiResponseListPromo()
        {
        }

        public ApiResponseListPromo(IList<Promo> result = default(IList<Promo>), bool? isSuccess = default(bool?), string errorMessage = default(string))
        {
            Result = result;
            // This constructor is the only code path besides deserialization that can set
            // IsSuccess, since its setter is private.
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }
    
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        [JsonProperty(PropertyName = "Result")]
        public IList<Promo> Result { get; set; }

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
