using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Envelope for account creation. Result stays null when the backend omits it, so callers
    /// should check IsSuccess before reading Result.
    /// </summary>
    public class ApiResponseCreateAccountResult
    {
        public ApiResponseCreateAccountResult()
        {
        }

        public ApiResponseCreateAccountResult(CreateAccountResult result = default(CreateAccountResult), bool? isSuccess = default(bool?), string errorMessage = default(string))
        {
            Result = result;
            // IsSuccess is settable only here or by Json.NET through the JsonProperty attribute,
            // because its setter is private.
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }
    
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        [JsonProperty(PropertyName = "Result")]
        public CreateAccountResult Result { get; set; }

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
