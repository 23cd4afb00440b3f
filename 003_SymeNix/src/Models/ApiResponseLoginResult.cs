using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Envelope for login. Result holds the credentials when login succeeds. Read IsSuccess first,
    /// because it is null when the backend omits it.
    /// </summary>
    public class ApiResponseLoginResult
    {
        public ApiResponseLoginResult()
        {
        }

        public ApiResponseLoginResult(LoginResult result = default(LoginResult), bool? isSuccess = default(bool?), string errorMessage = default(string))
        {
            Result = result;
            // IsSuccess can be set only here or through the JsonProperty attribute during
            // deserialization, because its setter is private.
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }
    
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        [JsonProperty(PropertyName = "Result")]
        public LoginResult Result { get; set; }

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
