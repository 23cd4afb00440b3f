namespace SymeNix.Models
{
    /// <summary>
    /// Api Response Base
    /// </summary>
    public class ApiResponseBoolean
    {
        /// <summary>
        /// Parameterless constructor for Newtonsoft.Json deserialization.
        /// </summary>
        public ApiResponseBoolean()
        {

        }

        /// <summary>
        /// All three values are nullable; a null Result with IsSuccess false marks a failed call.
        /// </summary>
        public ApiResponseBoolean(bool? result = null, bool? isSuccess = null, string errorMessage = null)
        {
            // Result holds the answer itself, while IsSuccess tells whether the request went
            // through.
            Result= result;
            // The private setter leaves this constructor and the deserializer as the only writers.
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Gets or sets. Api response content
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "Result")]
        public bool? Result { get; set; }

        /// <summary>
        /// Gets or sets. Determines whether the result is successful or not. If it was, it denotes that the request was successful, probably wholly; otherwise it is a partial or null response that has resulted in an error.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "IsSuccess")]
        public bool? IsSuccess { get; private set; }

        /// <summary>
        /// Gets or sets. Error message if IsSuccess is false; otherwise null;
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "ErrorMessage")]
        public string ErrorMessage { get; set; }
    }
}
