/*
 * Carries the device ID, username and password for a login request. Each JsonProperty attribute
 * fixes the JSON key to the listed name, so renaming a C# property does not change the wire
 * format.
 */
using Newtonsoft.Json;

namespace SymeNix.Models
{
    public class LoginPayload
    {
        public LoginPayload()
        {
        }

        /// <summary>
        /// Every argument is optional and defaults to null, so any value left out leaves that
        /// property null.
        /// </summary>
        public LoginPayload(string deviceId = default(string), string username = default(string), string password = default(string))
        {
            DeviceId = deviceId;
            Username = username;
            Password = password;
        }
    
        /// <summary>
        /// DeviceId
        /// </summary>
        /// <value>DeviceId</value>
        [JsonProperty(PropertyName = "DeviceId")]
        public string DeviceId { get; set; }

        /// <summary>
        /// Username
        /// </summary>
        /// <value>Username</value>
        [JsonProperty(PropertyName = "Username")]
        public string Username { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        /// <value>Password</value>
        [JsonProperty(PropertyName = "Password")]
        public string Password { get; set; }
    }
}
