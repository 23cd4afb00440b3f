using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Outcome of a password change. CurrentPasswordIncorrect and NewPasswordInvalid flag the two
    /// failure kinds, and NewPasswordInvalidMessage holds the text for the second one.
    /// </summary>
    public class ChangePasswordResult
    {
        public ChangePasswordResult()
        {
        }

        public ChangePasswordResult(bool? currentPasswordIncorrect = default(bool?), string newPasswordInvalidMessage = default(string), bool? newPasswordInvalid = default(bool?))
        {
            CurrentPasswordIncorrect = currentPasswordIncorrect;
            NewPasswordInvalidMessage = newPasswordInvalidMessage;
            // NewPasswordInvalid has a private setter, so only this constructor or Json.NET
            // through its attribute can set it, unlike the other two fields.
            NewPasswordInvalid = newPasswordInvalid;
        }
    
        /// <summary>
        /// Gets or sets the current password incorrect.
        /// </summary>
        /// <value>The current password incorrect.</value>
        [JsonProperty(PropertyName = "CurrentPasswordIncorrect")]
        public bool? CurrentPasswordIncorrect { get; set; }

        /// <summary>
        /// Gets or sets the new password invalid message.
        /// </summary>
        /// <value>The new password invalid message.</value>
        [JsonProperty(PropertyName = "NewPasswordInvalidMessage")]
        public string NewPasswordInvalidMessage { get; set; }

        /// <summary>
        /// Gets the new password invalid.
        /// </summary>
        /// <value>The new password invalid.</value>
        [JsonProperty(PropertyName = "NewPasswordInvalid")]
        public bool? NewPasswordInvalid { get; private set; }
    }
}
