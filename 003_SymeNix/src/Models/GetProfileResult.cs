using System;
using Newtonsoft.Json;

namespace SymeNix.Models
{
    /// <summary>
    /// Customer profile. Most fields are nullable, but TanningStreak, MembershipLevelID and
    /// MemberLevelProgress are not, so a missing JSON member leaves them at 0. VerificationStatus
    /// and AppRequest are integer codes with no mapping in this class.
    /// </summary>
    public class GetProfileResult
    {
        public GetProfileResult()
        {
        }

        /// <summary>
        /// The membershipLevelAcquiredDate parameter is a non-nullable DateTime, so a constructor
        /// caller who leaves it out stores DateTime.MinValue rather than null.
        /// </summary>
        public GetProfileResult(string firstName = default(string), string lastName = default(string), string mobileNumber = default(string), string pIN = default(string), string accountSecret = default(string), string email = default(string), string postcode = default(string), long? siteId = default(long?), bool? isFemale = default(bool?), bool? isEmailOptIn = default(bool?), bool? isSmsOptIn = default(bool?), DateTime? dateOfBirth = default(DateTime?), double? minutes = default(double?), double? credits = default(double?), bool? isAgeVerified = default(bool?), int? verificationStatus = default(int?), string ageVerificationRejectionReason = default(string), DateTime? firstMobileAppLoginDate = default(DateTime?), bool? requestUpdateProfilePicture = default(bool?), int? appRequest = default(int?), int tanningStreak = default(int), int membershipLevelID = default(int), DateTime membershipLevelAcquiredDate = default(DateTime), double memberLevelProgress = default(double))
        {
            FirstName = firstName;
            LastName = lastName;
            MobileNumber = mobileNumber;
            PIN = pIN;
            AccountSecret = accountSecret;
            Email = email;
            Postcode = postcode;
            SiteId = siteId;
            IsFemale = isFemale;
            IsEmailOptIn = isEmailOptIn;
            IsSmsOptIn = isSmsOptIn;
            DateOfBirth = dateOfBirth;
            Minutes = minutes;
            Credits = credits;
            IsAgeVerified = isAgeVerified;
            VerificationStatus = verificationStatus;
            AgeVerificationRejectionReason = ageVerificationRejectionReason;
            FirstMobileAppLoginDate = firstMobileAppLoginDate;
            RequestUpdateProfilePicture = requestUpdateProfilePicture;
            AppRequest = appRequest;
            TanningStreak = tanningStreak;
            MembershipLevelID = membershipLevelID;
            // The property is nullable DateTime but is read from the JSON member
            // MembershipLevelAquiredDate, spelled that way. Changing that spelling stops the value
            // from deserializing.
            MembershipLevelAcquiredDate = membershipLevelAcquiredDate;
            // MemberLevelProgress is a plain double, so an absent value reads as 0 and cannot be
            // told apart from real zero progress.
            MemberLevelProgress = memberLevelProgress;
        }
    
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
        /// Gets or sets the mobile number.
        /// </summary>
        /// <value>The mobile number.</value>
        [JsonProperty(PropertyName = "MobileNumber")]
        public string MobileNumber { get; set; }

        /// <summary>
        /// Gets or sets the pin.
        /// </summary>
        /// <value>The pin.</value>
        [JsonProperty(PropertyName = "PIN")]
        public string PIN { get; set; }

        /// <summary>
        /// Gets or sets the account secret.
        /// </summary>
        /// <value>The account secret.</value>
        [JsonProperty(PropertyName = "AccountSecret")]
        public string AccountSecret { get; set; }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>The email.</value>
        [JsonProperty(PropertyName = "Email")]
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the postcode.
        /// </summary>
        /// <value>The postcode.</value>
        [JsonProperty(PropertyName = "Postcode")]
        public string Postcode { get; set; }

        /// <summary>
        /// Gets or sets the site identifier.
        /// </summary>
        /// <value>The site identifier.</value>
        [JsonProperty(PropertyName = "SiteId")]
        public long? SiteId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is female.
        /// </summary>
        /// <value><c>true</c> if this instance is female; otherwise, <c>false</c>.</value>
        [JsonProperty(PropertyName = "IsFemale")]
        public bool? IsFemale { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is email opt in.
        /// </summary>
        /// <value><c>true</c> if this instance is email opt in; otherwise, <c>false</c>.</value>
        [JsonProperty(PropertyName = "IsEmailOptIn")]
        public bool? IsEmailOptIn { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is sms opt in.
        /// </summary>
        /// <value><c>true</c> if this instance is sms opt in; otherwise, <c>false</c>.</value>
        [JsonProperty(PropertyName = "IsSmsOptIn")]
        public bool? IsSmsOptIn { get; set; }

        /// <summary>
        /// Gets or sets the date of birth.
        /// </summary>
        /// <value>The date of birth.</value>
        [JsonProperty(PropertyName = "DateOfBirth")]
        public DateTime? DateOfBirth { get; set; }

        /// <summary>
        /// Gets or sets the minutes.
        /// </summary>
        /// <value>The minutes.</value>
        [JsonProperty(PropertyName = "Minutes")]
        public double? Minutes { get; set; }

        /// <summary>
        /// Gets or sets the credits.
        /// </summary>
        /// <value>The credits.</value>
        [JsonProperty(PropertyName = "Credits")]
        public double? Credits { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is age verified.
        /// </summary>
        /// <value><c>true</c> if this instance is age verified; otherwise, <c>false</c>.</value>
        [JsonProperty(PropertyName = "IsAgeVerified")]
        public bool? IsAgeVerified { get; set; }

        /// <summary>
        /// Gets or sets the verification status.
        /// </summary>
        /// <value>The verification status.</value>
        [JsonProperty(PropertyName = "VerificationStatus")]
        public int? VerificationStatus { get; set; }

        /// <summary>
        /// Gets or sets the age verification rejection reason.
        /// </summary>
        /// <value>The age verification rejection reason.</value>
        [JsonProperty(PropertyName = "AgeVerificationRejectionReason")]
        public string AgeVerificationRejectionReason { get; set; }

        /// <summary>
        /// Gets or sets the first mobile app login date.
        /// </summary>
        /// <value>The first mobile app login date.</value>
        [JsonProperty(PropertyName = "FirstMobileAppLoginDate")]
        public DateTime? FirstMobileAppLoginDate { get; set; }

        /// <summary>
        /// Gets or sets the request update profile picture.
        /// </summary>
        /// <value>The request update profile picture.</value>
        [JsonProperty(PropertyName = "RequestUpdateProfilePicture")]
        public bool? RequestUpdateProfilePicture { get; set; }

        /// <summary>
        /// Gets or sets the app request.
        /// </summary>
        /// <value>The app request.</value>
        [JsonProperty(PropertyName = "AppRequest")]
        public int? AppRequest { get; set; }

        /// <summary>
        /// Gets or sets the tanning streak.
        /// </summary>
        /// <value>The tanning streak.</value>
        [JsonProperty(PropertyName = "TanningStreak")]
        public int TanningStreak { get; set; }

        /// <summary>
        /// Gets or sets the membership level identifier.
        /// </summary>
        /// <value>The membership level identifier.</value>
        [JsonProperty(PropertyName = "MembershipLevelID")]
        public int MembershipLevelID { get; set; }

        /// <summary>
        /// Gets or sets the membership level aquired date.
        /// </summary>
        /// <value>The membership level aquired date.</value>
        [JsonProperty(PropertyName = "MembershipLevelAquiredDate")]
        public DateTime? MembershipLevelAcquiredDate { get; set; }

        /// <summary>
        /// Gets or sets the member level progress.
        /// </summary>
        /// <value>The member level progress.</value>
        [JsonProperty(PropertyName = "MemberLevelProgress")]
        public double MemberLevelProgress { get; set; }
    }
}
