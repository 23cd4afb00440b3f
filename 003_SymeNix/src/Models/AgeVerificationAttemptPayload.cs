/*
 * Carries optional profile image, document image and video bytes, which Newtonsoft.Json serializes
 * under matching property names; any of the three may stay null.
 */
namespace SymeNix.Models
{
    public class AgeVerificationAttemptPayload
    {
        /// <summary>
        /// Json.NET uses this parameterless constructor when deserializing, then fills the
        /// properties.
        /// </summary>
        public AgeVerificationAttemptPayload()
        {

        }

        /// <summary>
        /// Named arguments let callers set any subset; for example, passing only video: bytes
        /// leaves both images null.
        /// </summary>
        public AgeVerificationAttemptPayload(byte[] profileImage = null, byte[] documentImage = null, byte[] video = null)
        {
            ProfileImage = profileImage;
            DocumentImage = documentImage;
            Video = video;
        }

        /// <summary>
        /// Gets or sets. ProfileImage
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "ProfileImage")]
        public byte[] ProfileImage { get; set; }

        /// <summary>
        /// Gets or sets. DocumentImage
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "DocumentImage")]
        public byte[] DocumentImage { get; set; }

        /// <summary>
        /// Gets or sets. Video
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "Video")]
        public byte[] Video { get; set; }


    }
}
