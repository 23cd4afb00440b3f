using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Wraps a checkout session call: Result carries the payload, IsSuccess and ErrorMessage report
    /// the outcome. Every field is nullable, so a missing JSON member leaves it null.
    /// </summary>
    public class ApiResponseCheckoutSession
    {
        public ApiResponseCheckoutSession()
        {
        }

        public ApiResponseCheckoutSession(StripeCheckoutResponse result = default(StripeCheckoutResponse), bool? isSuccess = default(bool?), string errorMessage = default(string))
        {
            // IsSuccess has a private setter, so only this constructor or Json.NET deserialization
            // through the attribute can assign it.
            Result = result;
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }
    
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        [JsonProperty(PropertyName = "Result")]
        public StripeCheckoutResponse Result { get; set; }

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
