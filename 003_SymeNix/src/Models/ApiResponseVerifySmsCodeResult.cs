using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Envelope for checking an SMS code. A null IsSuccess means the field was absent and should
    /// not be read as a pass.
    /// </summary>
    public class ApiResponseVerifySmsCodeResult
    {
        public ApiResponseVerifySmsCodeResult()
        {
        }

        public ApiResponseVerifySmsCodeResult(VerifySmsCodeResult result = default(VerifySmsCodeResult), bool? isSuccess = default(bool?), string errorMessage = default(string))
        {
            Result = result;
            // IsSuccess is private-set, so only this constructor or Json.NET through the attribute
            // can write it.
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }
    
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        [JsonProperty(PropertyName = "Result")]
        public VerifySmsCodeResult Result { get; set; }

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
