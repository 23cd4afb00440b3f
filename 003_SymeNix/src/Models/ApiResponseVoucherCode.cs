using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Envelope for a voucher code lookup. Result stays null when the backend sends none, so guard
    /// it before use.
    /// </summary>
    public class ApiResponseVoucherCode
    {
        public ApiResponseVoucherCode()
        {
        }

        public ApiResponseVoucherCode(VoucherCode result = default(VoucherCode), bool? isSuccess = default(bool?), string errorMessage = default(string))
        {
            Result = result;
            // Setting IsSuccess is possible only here or through deserialization, because the
            // property has a private setter.
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }
    
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        [JsonProperty(PropertyName = "Result")]
        public VoucherCode Result { get; set; }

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
