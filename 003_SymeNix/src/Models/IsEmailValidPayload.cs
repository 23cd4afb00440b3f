using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Request body that sends an email together with a phone number. Either may be null, and a
    /// null one is serialized as a JSON null.
    /// </summary>
    public class IsEmailValidPayload
    {
        public IsEmailValidPayload()
        {
        }

        public IsEmailValidPayload(string email = default(string), string phoneNumber = default(string))
        {
            Email = email;
            PhoneNumber = phoneNumber;
        }
    
        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>The email.</value>
        [JsonProperty(PropertyName = "Email")]
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the phone number.
        /// </summary>
        /// <value>The phone number.</value>
        [JsonProperty(PropertyName = "PhoneNumber")]
        public string PhoneNumber { get; set; }
    }
}
