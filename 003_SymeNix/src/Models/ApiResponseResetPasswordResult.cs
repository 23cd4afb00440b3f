using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Envelope for password reset. IsSuccess is nullable, so an omitted value reads as null rather
    /// than false.
    /// </summary>
    public class ApiResponseResetPasswordResult
    {
        public ApiResponseResetPasswordResult()
        {
        }

        public ApiResponseResetPasswordResult(ResetPasswordResult result = default(ResetPasswordResult), bool? isSuccess = default(bool?), string errorMessage = default(string))
        {
            Result = result;
            // IsSuccess is private-set, so only this constructor and Json.NET through the
            // attribute can assign it.
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }
    
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        [JsonProperty(PropertyName = "Result")]
        public ResetPasswordResult Result { get; set; }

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
