using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Envelope for sending a refer-a-friend SMS. Result is null when omitted, and a null IsSuccess
    /// must not be treated as success.
    /// </summary>
    public class ApiResponseSendSmsReferAFriendResult
    {
        public ApiResponseSendSmsReferAFriendResult()
        {
        }

        public ApiResponseSendSmsReferAFriendResult(SendSmsReferAFriendResult result = default(SendSmsReferAFriendResult), bool? isSuccess = default(bool?), string errorMessage = default(string))
        {
            Result = result;
            // Only this constructor or deserialization can assign IsSuccess, because the property
            // setter is private.
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }
    
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        [JsonProperty(PropertyName = "Result")]
        public SendSmsReferAFriendResult Result { get; set; }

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
