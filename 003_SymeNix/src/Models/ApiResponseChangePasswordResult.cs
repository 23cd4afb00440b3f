namespace SymeNix.Models
{
    /// <summary>
    /// Api Response Base
    /// </summary>
    public class ApiResponseChangePasswordResult
    {
        /// <summary>
        /// Parameterless constructor for Newtonsoft.Json deserialization.
        /// </summary>
        public ApiResponseChangePasswordResult()
        {

        }

        /// <summary>
        /// Result defaults to null, so an error reply can carry only IsSuccess and ErrorMessage.
        /// </summary>
        public ApiResponseChangePasswordResult(ChangePasswordResult result = null, bool? isSuccess = null, string errorMessage = null)
        {
            // Result is kept as the same object, so later changes to it by the caller show up
            // here.
            Result= result;
            // The private setter leaves this constructor and the deserializer as the only writers.
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Gets or sets. Api response content
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "Result")]
        public ChangePasswordResult Result { get; set; }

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
