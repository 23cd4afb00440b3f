using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Envelope for profile retrieval. A null IsSuccess means the JSON held no IsSuccess member,
    /// which is not the same as false.
    /// </summary>
    public class ApiResponseGetProfileResult
    {
        public ApiResponseGetProfileResult()
        {
        }

        public ApiResponseGetProfileResult(GetProfileResult result = default(GetProfileResult), bool? isSuccess = default(bool?), string errorMessage = default(string))
        {
            Result = result;
            // Only this constructor and deserialization can set IsSuccess, because the property
            // has a private setter.
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }
    
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        [JsonProperty(PropertyName = "Result")]
        public GetProfileResult Result { get; set; }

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
