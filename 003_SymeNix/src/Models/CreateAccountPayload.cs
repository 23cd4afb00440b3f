using System;
using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Sign-up request body. It carries identity details, a mobile number with its SMS verification
    /// code, and optional age-verification media held as byte arrays. Json.NET writes byte arrays
    /// as base64 strings, so large images or video inflate the request size by about a third.
    /// </summary>
    public class CreateAccountPayload
    {
        public CreateAccountPayload()
        {
        }

        public CreateAccountPayload(string firstName = default(string), string lastName = default(string), string mobileNumber = default(string), string verificationCode = default(string), string emailAddress = default(string), string postalCode = default(string), DateTime? dateOfBirth = default(DateTime?), bool? isFemale = default(bool?), string password = default(string), byte[] profileImage = default(byte[]), byte[] documentImage = default(byte[]), byte[] video = default(byte[]), bool? ageVerificationSkipped = default(bool?))
        {
            FirstName = firstName;
            LastName = lastName;
            MobileNumber = mobileNumber;
            VerificationCode = verificationCode;
            EmailAddress = emailAddress;
            PostalCode = postalCode;
            DateOfBirth = dateOfBirth;
            IsFemale = isFemale;
            Password = password;
            ProfileImage = profileImage;
            DocumentImage = documentImage;
            Video = video;
            // AgeVerificationSkipped tells the backend whether the document, image and video were
            // left out. When it is true, those byte arrays may be null.
            AgeVerificationSkipped = ageVerificationSkipped;
        }
    
        /// <summary>
        /// First name
        /// </summary>
        /// <value>First name</value>
        [JsonProperty(PropertyName = "FirstName")]
        public string FirstName { get; set; }

        /// <summary>
        /// Last name
        /// </summary>
        /// <value>Last name</value>
        [JsonProperty(PropertyName = "LastName")]
        public string LastName { get; set; }

        /// <summary>
        /// Mobile number
        /// </summary>
        /// <value>Mobile number</value>
        [JsonProperty(PropertyName = "MobileNumber")]
        public string MobileNumber { get; set; }

        /// <summary>
        /// Verification Code
        /// </summary>
        /// <value>Verification Code</value>
        [JsonProperty(PropertyName = "VerificationCode")]
        public string VerificationCode { get; set; }

        /// <summary>
        /// Email address
        /// </summary>
        /// <value>Email address</value>
        [JsonProperty(PropertyName = "EmailAddress")]
        public string EmailAddress { get; set; }

        /// <summary>
        /// Postcode
        /// </summary>
        /// <value>Postcode</value>
        [JsonProperty(PropertyName = "PostalCode")]
        public string PostalCode { get; set; }

        /// <summary>
        /// Date of birth
        /// </summary>
        /// <value>Date of birth</value>
        [JsonProperty(PropertyName = "DateOfBirth")]
        public DateTime? DateOfBirth { get; set; }

        /// <summary>
        /// Is female
        /// </summary>
        /// <value>Is female</value>
        [JsonProperty(PropertyName = "IsFemale")]
        public bool? IsFemale { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        /// <value>Password</value>
        [JsonProperty(PropertyName = "Password")]
        public string Password { get; set; }

        /// <summary>
        /// Profile Image
        /// </summary>
        /// <value>Profile Image</value>
        [JsonProperty(PropertyName = "ProfileImage")]
        public byte[] ProfileImage { get; set; }

        /// <summary>
        /// Document image
        /// </summary>
        /// <value>Document image</value>
        [JsonProperty(PropertyName = "DocumentImage")]
        public byte[] DocumentImage { get; set; }

        /// <summary>
        /// Video
        /// </summary>
        /// <value>Video</value>
        [JsonProperty(PropertyName = "Video")]
        public byte[] Video { get; set; }

        /// <summary>
        /// Age verification skipped
        /// </summary>
        /// <value>Age verification skipped</value>
        [JsonProperty(PropertyName = "AgeVerificationSkipped")]
        public bool? AgeVerificationSkipped { get; set; }
    }
}
