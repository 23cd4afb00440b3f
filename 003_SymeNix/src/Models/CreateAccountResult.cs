using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Result of creating an account. A true IsEmailVerificationRequired means the email has to be
    /// confirmed before the account can be fully used. A null value means the backend did not say.
    /// </summary>
    public class CreateAccountResult
    {
        public CreateAccountResult()
        {
        }

        public CreateAccountResult(bool? isEmailVerificationRequired = default(bool?))
        {
            IsEmailVerificationRequired = isEmailVerificationRequired;
        }
    
        /// <summary>
        /// Gets or sets the is email verification required.
        /// </summary>
        /// <value>The is email verification required.</value>
        [JsonProperty(PropertyName = "IsEmailVerificationRequired")]
        public bool? IsEmailVerificationRequired { get; set; }
    }
}
