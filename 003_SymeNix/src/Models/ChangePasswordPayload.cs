using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Request body for changing a password. It carries the current password for checking alongside
    /// the new one. Both are plain strings that go out exactly as set.
    /// </summary>
    public class ChangePasswordPayload
    {
        public ChangePasswordPayload()
        {
        }

        public ChangePasswordPayload(string currentPassword = default(string), string newPassword = default(string))
        {
            CurrentPassword = currentPassword;
            NewPassword = newPassword;
        }
    
        /// <summary>
        /// Gets or sets the current password.
        /// </summary>
        /// <value>The current password.</value>
        [JsonProperty(PropertyName = "CurrentPassword")]
        public string CurrentPassword { get; set; }

        /// <summary>
        /// Gets or sets the new password.
        /// </summary>
        /// <value>The new password.</value>
        [JsonProperty(PropertyName = "NewPassword")]
        public string NewPassword { get; set; }
    }
}
