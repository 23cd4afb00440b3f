namespace SymeNix.Models
{
    /// <summary>
    /// Api Response Base
    /// </summary>
    public class ApiResponse
    {
        /// <summary>
        /// Parameterless constructor for Newtonsoft.Json deserialization.
        /// </summary>
        public ApiResponse()
        {

        }

        /// <summary>
        /// Null for IsSuccess means the outcome is unknown, which is neither success nor failure.
        /// </summary>
        public ApiResponse(bool? isSuccess = null, string errorMessage = null)
        {
            // IsSuccess has a private setter, so after construction only this constructor or the
            // deserializer sets it.
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }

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
