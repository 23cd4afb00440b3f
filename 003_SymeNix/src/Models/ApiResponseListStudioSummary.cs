using System.Collections.Generic;
using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Envelope for the studio summary list. A missing Result stays null rather than empty, so
    /// callers must check before iterating.
    /// </summary>
    public class ApiResponseListStudioSummary
    {
        public ApiResponseListStudioSummary()
        {
        }

        public ApiResponseListStudioSummary(IList<StudioSummary> result = default(IList<StudioSummary>), bool? isSuccess = default(bool?), string errorMessage = default(string))
        {
            Result = result;
            // IsSuccess has a private setter, so code outside deserialization can set it only
            // through this constructor.
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }
    
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        [JsonProperty(PropertyName = "Result")]
        public IList<StudioSummary> Result { get; set; }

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
