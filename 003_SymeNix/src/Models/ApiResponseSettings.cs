using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Envelope for the settings response. A missing Result or IsSuccess member deserializes as
    /// null, so callers must check both.
    /// </summary>
    public class ApiResponseSettings
    {
        public ApiResponseSettings()
        {
        }

        public ApiResponseSettings(Settings result = default(Settings), bool? isSuccess = default(bool?), string errorMessage = default(string))
        {
            Result = result;
            // The only code path outside deserialization that sets IsSuccess, since its setter is
            // private.
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }
    
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        [JsonProperty(PropertyName = "Result")]
        public Settings Result { get; set; }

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
