using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Login response. ApiKey and AccountSecret are the credentials returned to the client, and
    /// UserId is a nullable int. A false IsEmailVerified signals that the email is unconfirmed. All
    /// fields are null when the backend omits them.
    /// </summary>
    public class LoginResult
    {
        public LoginResult()
        {
        }

        public LoginResult(int? userId = default(int?), string apiKey = default(string), string accountSecret = default(string), string firstName = default(string), string lastName = default(string), string email = default(string), bool? isEmailVerified = default(bool?))
        {
            UserId = userId;
            ApiKey = apiKey;
            AccountSecret = accountSecret;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            IsEmailVerified = isEmailVerified;
        }
    
        /// <summary>
        /// Gets or sets the user identifier.
        /// </summary>
        /// <value>The user identifier.</value>
        [JsonProperty(PropertyName = "UserId")]
        public int? UserId { get; set; }

        /// <summary>
        /// Gets or sets the API key.
        /// </summary>
        /// <value>The API key.</value>
        [JsonProperty(PropertyName = "ApiKey")]
        public string ApiKey { get; set; }

        /// <summary>
        /// Gets or sets the account secret.
        /// </summary>
        /// <value>The account secret.</value>
        [JsonProperty(PropertyName = "AccountSecret")]
        public string AccountSecret { get; set; }

        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        /// <value>The first name.</value>
        [JsonProperty(PropertyName = "FirstName")]
        public string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        /// <value>The last name.</value>
        [JsonProperty(PropertyName = "LastName")]
        public string LastName { get; set; }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>The email.</value>
        [JsonProperty(PropertyName = "Email")]
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is email verified.
        /// </summary>
        /// <value><c>true</c> if is email verified; otherwise, <c>false</c>.</value>
        [JsonProperty(PropertyName = "IsEmailVerified")]
        public bool? IsEmailVerified { get; set; }
    }
}
