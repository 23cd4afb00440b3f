using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Envelope for sending an SMS verification code. Result and IsSuccess may both be null when
    /// the backend omits them.
    /// </summary>
    public class ApiResponseSendSmsVerificationResult
    {
        public ApiResponseSendSmsVerificationResult()
        {
        }

        public ApiResponseSendSmsVerificationResult(SendSmsVerificationResult result = default(SendSmsVerificationResult), bool? isSuccess = default(bool?), string errorMessage = default(string))
        {
            Result = result;
            // IsSuccess has a private setter and can only be filled here or by Json.NET through
            // its JsonProperty attribute.
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }
    
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        [JsonProperty(PropertyName = "Result")]
        public SendSmsVerificationResult Result { get; set; }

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
