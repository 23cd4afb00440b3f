using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Envelope for mobile settings. Result and ErrorMessage stay null when the response omits
    /// them, so both need null checks.
    /// </summary>
    public class ApiResponseMobileSettings
    {
        public ApiResponseMobileSettings()
        {
        }

        public ApiResponseMobileSettings(MobileSettings result = default(MobileSettings), bool? isSuccess = default(bool?), string errorMessage = default(string))
        {
            Result = result;
            // The private setter restricts assignment of IsSuccess to this constructor and JSON
            // deserialization.
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }
    
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        [JsonProperty(PropertyName = "Result")]
        public MobileSettings Result { get; set; }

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
