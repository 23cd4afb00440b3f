/*
 * Holds a member's profile, balances, age-verification state and membership display values, and
 * works out from them which age-verification notice to show and what it says. The notice flags and
 * the text are computed from the current property values each time they are read. Nothing is
 * stored for them, so changing VerificationStatus, AppRequest, IsGuest or the dismissed flag
 * changes them at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SymeNix.Common.Enumerations;
using SymeNix.Models;

namespace SymeNix.Services.Account
{
    public class ProfileViewModel : INotifyPropertyChanged
    {
        #region Properties
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MobileNumber { get; set; }
        public string Email { get; set; }
        public string PIN { get; set; }
        public string Postcode { get; set; }
        public long? SiteId { get; set; }
        public bool IsFemale { get; set; }
        public bool IsEmailOptIn { get; set; }
        public bool IsSmsOptIn { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public double Minutes { get; set; }
        public double Credits { get; set; }
        public DateTime LastUpdated { get; set; }
        public bool IsAgeVerified { get; set; }
        public MobileVerificationStatus VerificationStatus { get; set; }
        public string AgeVerificationRejectionReason { get; set; }
        public bool IsGuest { get; set; }
        public DateTime? FirstMobileAppLoginDate { get; set; }
        public MobileAppRequest AppRequest { get; set; }

        /// <summary>
        /// True as soon as any first login date is set, whatever that date is.
        /// </summary>
        public bool HasRegistered => FirstMobileAppLoginDate.HasValue;

        /// <summary>
        /// A null name joins as empty text, so a first name of Ann with a null last name gives "Ann
        /// " with a trailing space.
        /// </summary>
        public string FullName => FirstName + " " + LastName;
        /// <summary>
        /// A rejected attempt does not count as required here; only Required does.
        /// </summary>
        public bool IsVerificationRequired => VerificationStatus == MobileVerificationStatus.Required;
        /// <summary>
        /// Only the approved notice reads this flag; the picture and rejected or action-needed
        /// notices ignore it.
        /// </summary>
        public bool UserDismissedAgeVerificationCompleteNotification { get; set; }
        /// <summary>
        /// Equals(NoAction) means no request flags at all, so any pending request hides the approved
        /// notice.
        /// </summary>
        public bool ShowAgeVerificationApprovedNotification =>
            !IsGuest
            && !UserDismissedAgeVerificationCompleteNotification
            && VerificationStatus == MobileVerificationStatus.Approved
            && AppRequest.Equals(MobileAppRequest.NoAction);
        /// <summary>
        /// Shows only when AppRequest equals RequestUpdateAccountPhoto exactly, and it ignores the
        /// verification status.
        /// </summary>
        public bool ShowRequestUpdateProfilePictureNotification =>
            !IsGuest
            && AppRequest.Equals(MobileAppRequest.RequestUpdateAccountPhoto);
        /// <summary>
        /// For an approved member this shows for any request but the profile picture alone, which
        /// has its own notice.
        /// </summary>
        public bool ShowAttemptRejectedOrActionNeeded =>
            !IsGuest
            && (VerificationStatus == MobileVerificationStatus.Rejected
                || (VerificationStatus == MobileVerificationStatus.Approved
                    && !AppRequest.Equals(MobileAppRequest.NoAction)
                    && !AppRequest.Equals(MobileAppRequest.RequestUpdateAccountPhoto)));
        /// <summary>
        /// Statuses are checked in turn, and any status not listed gives an empty string. Unlike
        /// the flags above, it ignores IsGuest. For an approved member, any request other than
        /// NoAction, including the photo request, gives the action-needed text.
        /// </summary>
        public string AgeVerificationNotificationText
        {
            get
            {
                if (VerificationStatus == MobileVerificationStatus.Required)
                    return "Please verify your age";
                if (VerificationStatus == MobileVerificationStatus.Rejected)
                    return "Age verification failed";
                if (VerificationStatus == MobileVerificationStatus.Pending)
                    return "Pending Verification";
                if (VerificationStatus == MobileVerificationStatus.Approved)
                {
                    if (AppRequest.Equals(MobileAppRequest.NoAction))
                        return "Account verified, ready to use";
                    else
                        return "Age verification: action needed";
                }

                return string.Empty;
            }
        }

        public long MembershipLevelID { get; set; }
        public int TanningStreak { get; set; }
        public DateTime MembershipLevelAquiredDate { get; set; }
        public string MembershipLevelString { get; set; }
        public List<MemberStars> MemberStars { get; set; }
        public IEnumerable<string> MemberStarsImage { get; set; }
        public string MemberLevelImage { get; set; }
        public string MemberLevelMessage { get; set; }
        public double MemberLevelProgress { get; set; }
        public double ProgressBar { get; set; }

        #endregion

        #region Events
        /// <summary>
        /// Declared to satisfy INotifyPropertyChanged, so that bindings can subscribe by property
        /// name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

    }
}
